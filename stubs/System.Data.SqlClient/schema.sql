-- Tables and views of the stand-in server, each with the columns the app's SQL names.
CREATE TABLE TblServerDate (ServerDateID INTEGER PRIMARY KEY, Version TEXT, DateStart TEXT, DateEnd TEXT);
CREATE TABLE TblServerGovernorate (ServerGovernorateID INTEGER PRIMARY KEY, Governorate TEXT);
CREATE TABLE TblServerCenter (ServerCenterID INTEGER PRIMARY KEY, Center TEXT, ServerGovernorateID INTEGER);
CREATE TABLE TblServerStage (ServerStageID INTEGER PRIMARY KEY, StageName TEXT, StagePrice INTEGER, StageVisible TEXT);
CREATE TABLE TblServerGroupID (ServerGroupID INTEGER PRIMARY KEY, GroupName TEXT, GroupVisible TEXT, ServerStageID INTEGER, StageID INTEGER, CenterID INTEGER, ServerGroupCount INTEGER);
CREATE TABLE TblServerStudent (ServerStudentID INTEGER PRIMARY KEY AUTOINCREMENT, StudentID INTEGER, StudentName TEXT, StudentUserName TEXT, StudentEmail TEXT, StudentPhone TEXT, FatherPhone1 TEXT, StudentPassword TEXT, ServerStageID INTEGER, ServerCenterID INTEGER, ServerGroupID INTEGER, Barcode TEXT, StudentVisible TEXT, Connected TEXT, Active TEXT, StudentOnline TEXT, StudentLocal TEXT, StudentDateAdd TEXT, DateRecieved TEXT, Vergion TEXT);
CREATE TABLE TblServerAdmin (ServerAdminID INTEGER PRIMARY KEY, AdminName TEXT);
CREATE TABLE TblSGovernorate (S_GoverID INTEGER PRIMARY KEY, S_GovernorateName TEXT, GovernmentVisible TEXT);
CREATE TABLE TblCenters (CenterID INTEGER PRIMARY KEY, CenterName TEXT, CenterVisible TEXT, S_GoverID INTEGER);
CREATE TABLE TblStages (StageID INTEGER PRIMARY KEY, StageName TEXT, StageVisible TEXT, LevelOfStudy TEXT);
CREATE TABLE TblStudent (StudentID INTEGER PRIMARY KEY AUTOINCREMENT, StudentName TEXT, StudentEmail TEXT, StudentPhon TEXT, StudentParentPhon TEXT, StudentPassword TEXT, ServerGroupID INTEGER, StduentVisible TEXT, StageID INTEGER, S_GoverID INTEGER, CenterID INTEGER);
CREATE TABLE TblServerAlert (ServerAlertID INTEGER PRIMARY KEY, ServerStageID INTEGER, Alert TEXT, AlertVisible TEXT);
CREATE TABLE ServerStudNotification (ServerStudNotificationID INTEGER PRIMARY KEY AUTOINCREMENT, ServerStudentID INTEGER, ServerAdminID INTEGER, NotificationTypeID INTEGER, NotificationType TEXT, StudNotificationData TEXT, StudNotificationDate TEXT, StudNotificationVisible TEXT, StudNotificationSeen TEXT);
CREATE TABLE TblServerPayNotification (ServerPayNotificationID INTEGER PRIMARY KEY AUTOINCREMENT, ServerStudentID INTEGER, PayType TEXT, PayData TEXT, PayDate TEXT, PayVisible TEXT, PaySeen TEXT);
CREATE TABLE TblServerPartVideo (ServerPartVideoID INTEGER PRIMARY KEY, ServerStageID INTEGER, PartVideoName TEXT, PartVideoVisible TEXT);
CREATE TABLE TblServerVideo (ServerVideoID INTEGER PRIMARY KEY, ServerPartVideoID INTEGER, VideoName TEXT, LinkApp TEXT, VideoMonth TEXT, VideoDescription TEXT, VideoVisible TEXT, VideoShow TEXT, TypeVideoShow TEXT);
CREATE TABLE TblServerStudentMonth (ServerStudentMonthID INTEGER PRIMARY KEY, ServerStudentID INTEGER, VideoMonth TEXT, MonthVisible TEXT);
CREATE TABLE TblServerVideoFile (ServerVideoFileID INTEGER PRIMARY KEY, ServerVideoID INTEGER, VideoFileName TEXT, VideoFilePath TEXT, VideoFileVisible TEXT);
CREATE TABLE TblServerComment (ServerVideoCommentID INTEGER PRIMARY KEY AUTOINCREMENT, ServerVideoID INTEGER, ServerStudentID INTEGER, ServerAdminID INTEGER, VideoComment TEXT, VideoCommentDate TEXT, VideoCommentVisible TEXT);
CREATE TABLE TblServerVideoView (ServerVideoViewID INTEGER PRIMARY KEY AUTOINCREMENT, ServerStudentID INTEGER, ServerVideoID INTEGER, ViewDate TEXT);
CREATE TABLE TblServerLesson (ServerLessonID INTEGER PRIMARY KEY, ServerPartVideoID INTEGER, LessonName TEXT, LessonVisible TEXT);
CREATE TABLE TblServerLevel (ServerLevelID INTEGER PRIMARY KEY, LevelName TEXT, LevelVisible TEXT);
CREATE TABLE TblQuestion (ServerQuestionID INTEGER PRIMARY KEY, ServerLessonID INTEGER, ServerLevelID INTEGER, QuestionType TEXT, QuestionTextType TEXT, QuestionHeader TEXT, QuestionText TEXT, QuestionImage TEXT, Answer1 TEXT, Answer2 TEXT, Answer3 TEXT, Answer4 TEXT, AnswerRight TEXT, QuestionVisible TEXT);
CREATE TABLE TblServerAnswerStudentBank (ServerAnswerBankID INTEGER PRIMARY KEY AUTOINCREMENT, ServerStudentID INTEGER, ServerQuestionID INTEGER, StudentAnswer TEXT, Fenish TEXT, ServerQuestionDate TEXT);
CREATE TABLE TblServerVideoExam (ServerVideoExamID INTEGER PRIMARY KEY, ServerVideoID INTEGER, ExamTime INTEGER, ExamVisible TEXT);
CREATE TABLE TblServerVideoExamQuestion (ServerVideoExamQuestionID INTEGER PRIMARY KEY, ServerVideoExamID INTEGER, ServerQuestionID INTEGER, QuestionMark INTEGER, VideoExamQuestionVisible TEXT);
CREATE TABLE TblServerVideoExamAnswer (ServerAnswerVideoExamID INTEGER PRIMARY KEY AUTOINCREMENT, ServerStudentID INTEGER, ServerVideoExamID INTEGER, ServerVideoExamQuestionID INTEGER, StudentAnswer TEXT, VideoExamFinish TEXT, VideoExamDate TEXT, VideoExamTimer TEXT, VideoExamNote TEXT);
CREATE TABLE TblServerMonthExam (ServerMonthExamID INTEGER PRIMARY KEY, ServerStageID INTEGER, ServerExamName TEXT, ServerExamType TEXT, ServerExamTime INTEGER, ServerExamVisible TEXT);
CREATE TABLE TblServerMonthExamQuestion (ServerMonthExamQuestionID INTEGER PRIMARY KEY, ServerMonthExamID INTEGER, ServerQuestionID INTEGER, ServerQuestionMark INTEGER, ServerMonthExamQuestionVisible TEXT);
CREATE TABLE TblServerMonthExamAnswer (ServerMonthExamAnswerID INTEGER PRIMARY KEY AUTOINCREMENT, ServerStudentID INTEGER, ServerMonthExamID INTEGER, ServerMonthExamQuestionID INTEGER, StudentAnswer TEXT, MonthExamFinish TEXT, MonthExamDate TEXT, MonthExamTimer TEXT, MonthExamNote TEXT);

CREATE VIEW VWServerStudent AS
SELECT s.ServerStudentID, s.StudentName, s.StudentPhone, st.StageName, s.StudentUserName, s.StudentEmail, s.StudentPassword, g.Governorate, c.Center, s.FatherPhone1, s.ServerGroupID, s.ServerStageID, s.ServerCenterID, c.ServerGovernorateID
FROM TblServerStudent s LEFT JOIN TblServerStage st ON st.ServerStageID = s.ServerStageID LEFT JOIN TblServerCenter c ON c.ServerCenterID = s.ServerCenterID LEFT JOIN TblServerGovernorate g ON g.ServerGovernorateID = c.ServerGovernorateID;

CREATE VIEW VWServerPartLocal AS
SELECT p.ServerPartVideoID, p.ServerStageID, p.PartVideoName, p.PartVideoVisible FROM TblServerPartVideo p
WHERE EXISTS (SELECT 1 FROM TblServerVideo v WHERE v.ServerPartVideoID = p.ServerPartVideoID AND v.VideoVisible = 'yes' AND (v.TypeVideoShow = 'local' OR v.VideoMonth = 'غير مرتبط بالشهر'));

CREATE VIEW VWServerVideoLocal AS
SELECT ServerVideoID, ServerPartVideoID, VideoName, LinkApp, VideoMonth, VideoDescription, VideoShow, TypeVideoShow, VideoVisible FROM TblServerVideo
WHERE VideoVisible = 'yes' AND VideoMonth <> 'غير مرتبط بالشهر';

CREATE VIEW VWServerVideoShowMonthly AS
SELECT v.ServerVideoID, v.ServerPartVideoID, v.VideoName, v.LinkApp, v.VideoMonth, v.VideoDescription, m.MonthVisible, m.ServerStudentID, v.VideoShow, v.TypeVideoShow, v.VideoVisible
FROM TblServerVideo v JOIN TblServerStudentMonth m ON m.VideoMonth = v.VideoMonth
WHERE v.VideoVisible = 'yes';

CREATE VIEW VWServerComment AS
SELECT c.ServerVideoCommentID, s.StudentName, a.AdminName, c.VideoComment, c.VideoCommentVisible, c.VideoCommentDate, c.ServerVideoID, c.ServerStudentID, c.ServerAdminID
FROM TblServerComment c LEFT JOIN TblServerStudent s ON s.ServerStudentID = c.ServerStudentID LEFT JOIN TblServerAdmin a ON a.ServerAdminID = c.ServerAdminID;

CREATE VIEW VWStudentAnswer AS
SELECT a.ServerAnswerBankID, a.ServerStudentID, a.ServerQuestionID, a.StudentAnswer, a.Fenish, a.ServerQuestionDate, q.ServerLessonID, q.ServerLevelID, q.QuestionType, q.QuestionTextType, q.QuestionText, q.QuestionImage, q.Answer1, q.Answer2, q.Answer3, q.Answer4, q.AnswerRight, q.QuestionVisible
FROM TblServerAnswerStudentBank a JOIN TblQuestion q ON q.ServerQuestionID = a.ServerQuestionID;

CREATE TRIGGER VWStudentAnswerUpdate INSTEAD OF UPDATE ON VWStudentAnswer
BEGIN
UPDATE TblServerAnswerStudentBank SET StudentAnswer = NEW.StudentAnswer, Fenish = NEW.Fenish, ServerQuestionDate = NEW.ServerQuestionDate WHERE ServerAnswerBankID = OLD.ServerAnswerBankID;
END;

CREATE VIEW VWServerVideoExamQuestion AS
SELECT eq.ServerVideoExamQuestionID, eq.ServerVideoExamID, eq.ServerQuestionID, q.QuestionImage, q.QuestionText, q.Answer1, q.Answer2, q.Answer3, q.Answer4, q.QuestionType, eq.QuestionMark, eq.VideoExamQuestionVisible, q.AnswerRight, q.QuestionTextType, q.QuestionHeader, q.QuestionVisible
FROM TblServerVideoExamQuestion eq JOIN TblQuestion q ON q.ServerQuestionID = eq.ServerQuestionID
ORDER BY eq.ServerVideoExamQuestionID;

CREATE VIEW VWServerVideoExamVideo AS
SELECT a.ServerAnswerVideoExamID, a.ServerStudentID, a.ServerVideoExamID, a.ServerVideoExamQuestionID, a.StudentAnswer, a.VideoExamFinish, a.VideoExamDate, a.VideoExamTimer, a.VideoExamNote, e.ServerVideoID, eq.ServerQuestionID, eq.VideoExamQuestionVisible, q.QuestionText, q.QuestionTextType, q.Answer1, q.Answer2, q.Answer3, q.Answer4, q.AnswerRight, q.QuestionVisible
FROM TblServerVideoExamAnswer a JOIN TblServerVideoExamQuestion eq ON eq.ServerVideoExamQuestionID = a.ServerVideoExamQuestionID JOIN TblQuestion q ON q.ServerQuestionID = eq.ServerQuestionID LEFT JOIN TblServerVideoExam e ON e.ServerVideoExamID = a.ServerVideoExamID;

CREATE TRIGGER VWServerVideoExamVideoUpdate INSTEAD OF UPDATE ON VWServerVideoExamVideo
BEGIN
UPDATE TblServerVideoExamAnswer SET StudentAnswer = NEW.StudentAnswer, VideoExamFinish = NEW.VideoExamFinish, VideoExamDate = NEW.VideoExamDate, VideoExamTimer = NEW.VideoExamTimer, VideoExamNote = NEW.VideoExamNote WHERE ServerAnswerVideoExamID = OLD.ServerAnswerVideoExamID;
END;

CREATE VIEW VWServerMonthExamQuestion AS
SELECT mq.ServerMonthExamQuestionID, mq.ServerMonthExamID, mq.ServerQuestionID, q.QuestionImage, q.QuestionText, q.Answer1, q.Answer2, q.Answer3, q.Answer4, q.QuestionType, mq.ServerQuestionMark, mq.ServerMonthExamQuestionVisible, q.AnswerRight, q.QuestionTextType, q.QuestionHeader, q.QuestionVisible
FROM TblServerMonthExamQuestion mq JOIN TblQuestion q ON q.ServerQuestionID = mq.ServerQuestionID
ORDER BY mq.ServerMonthExamQuestionID;

CREATE VIEW VWServerMonthExamAnswer AS
SELECT a.ServerMonthExamAnswerID, a.ServerStudentID, a.ServerMonthExamID, a.ServerMonthExamQuestionID, a.StudentAnswer, a.MonthExamFinish, a.MonthExamDate, a.MonthExamTimer, a.MonthExamNote, e.ServerExamName, e.ServerStageID, e.ServerExamType, mq.ServerQuestionID, mq.ServerMonthExamQuestionVisible, q.QuestionText, q.QuestionTextType, q.Answer1, q.Answer2, q.Answer3, q.Answer4, q.AnswerRight, q.QuestionVisible
FROM TblServerMonthExamAnswer a JOIN TblServerMonthExamQuestion mq ON mq.ServerMonthExamQuestionID = a.ServerMonthExamQuestionID JOIN TblQuestion q ON q.ServerQuestionID = mq.ServerQuestionID JOIN TblServerMonthExam e ON e.ServerMonthExamID = a.ServerMonthExamID;

CREATE TRIGGER VWServerMonthExamAnswerUpdate INSTEAD OF UPDATE ON VWServerMonthExamAnswer
BEGIN
UPDATE TblServerMonthExamAnswer SET StudentAnswer = NEW.StudentAnswer, MonthExamFinish = NEW.MonthExamFinish, MonthExamDate = NEW.MonthExamDate, MonthExamTimer = NEW.MonthExamTimer, MonthExamNote = NEW.MonthExamNote WHERE ServerMonthExamAnswerID = OLD.ServerMonthExamAnswerID;
END;
