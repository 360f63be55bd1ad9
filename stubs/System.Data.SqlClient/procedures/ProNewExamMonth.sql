-- ProNewExamMonth(@StudentID,@StageID): the stage's visible local monthly exams that the student has not answered.
SELECT e.ServerMonthExamID, e.ServerExamName FROM TblServerMonthExam e
WHERE e.ServerStageID = @StageID AND e.ServerExamType = 'local' AND e.ServerExamVisible = 'yes'
AND NOT EXISTS (SELECT 1 FROM TblServerMonthExamAnswer a WHERE a.ServerStudentID = @StudentID AND a.ServerMonthExamID = e.ServerMonthExamID)
ORDER BY e.ServerMonthExamID;
