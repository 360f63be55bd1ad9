-- ProBankQuestion(@StudentID,@LevelID,@LessonID): the lesson's visible bank questions at the level that the student has not answered, the next one last.
SELECT q.ServerQuestionID, q.QuestionText FROM TblQuestion q
WHERE q.ServerLessonID = @LessonID AND q.ServerLevelID = @LevelID AND q.QuestionType = 'bank' AND q.QuestionVisible = 'yes'
AND NOT EXISTS (SELECT 1 FROM TblServerAnswerStudentBank a WHERE a.ServerStudentID = @StudentID AND a.ServerQuestionID = q.ServerQuestionID)
ORDER BY q.ServerQuestionID DESC;
