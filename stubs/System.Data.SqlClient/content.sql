-- Starting content of the stand-in server: places, stages, one active online student, lectures, exams, question bank.
INSERT INTO TblServerDate VALUES (1, '1.0.0.0', '2024-09-01', '2099-12-31');
INSERT INTO TblServerGovernorate VALUES (1, 'القاهرة'), (2, 'الجيزة');
INSERT INTO TblServerCenter VALUES (1, 'مدينة نصر', 1), (2, 'المعادى', 1), (3, 'الدقى', 2), (4, 'الهرم', 2);
INSERT INTO TblServerStage VALUES (1, 'الصف الأول الثانوى', 300, 'yes'), (2, 'الصف الثانى الثانوى', 350, 'yes');
INSERT INTO TblServerGroupID VALUES
(1, 'مجموعة السبت 4 م', 'yes', 1, 1, 1, 30), (2, 'مجموعة الاثنين 6 م', 'yes', 1, 1, 3, 30),
(3, 'مجموعة الأحد 4 م', 'yes', 2, 2, 1, 30), (4, 'مجموعة الثلاثاء 6 م', 'yes', 2, 2, 3, 30);
INSERT INTO TblSGovernorate VALUES (1, 'القاهرة', 'yes'), (2, 'الجيزة', 'yes');
INSERT INTO TblCenters VALUES (1, 'مدينة نصر', 'yes', 1), (2, 'المعادى', 'yes', 1), (3, 'الدقى', 'yes', 2), (4, 'الهرم', 'yes', 2);
INSERT INTO TblStages VALUES (1, 'الصف الأول الثانوى', 'yes', 'ثانوى'), (2, 'الصف الثانى الثانوى', 'yes', 'ثانوى');
INSERT INTO TblServerAdmin VALUES (1, 'مستر محمود');
INSERT INTO TblServerStudent VALUES (1, 1, 'احمد محمد علي حسن', 'احمد محمد علي حسن', 'ahmed@example.com', '01012345678', '01112345678', '123456', 1, 1, 1, '1001', 'yes', 'no', 'نشط', 'yes', 'no', '2024-09-01 00:00:00', '2024-09-01 00:00:00', '1.0.0.0');
INSERT INTO TblServerAlert VALUES (1, 1, 'امتحان شهر أكتوبر يوم الجمعة القادم', 'yes'), (2, 2, 'تبدأ الدراسة يوم السبت', 'yes');
INSERT INTO ServerStudNotification VALUES
(1, 1, 1, 0, 'notice', 'تم تفعيل حسابك، مرحبا بك', '2024-09-02 10:00:00', 'yes', 'no'),
(2, 1, 1, 0, 'notice', 'تم رفع المحاضرة الثانية', '2024-10-03 18:30:00', 'yes', 'no');
INSERT INTO TblServerPartVideo VALUES (1, 1, 'الباب الأول: الخلية', 'yes'), (2, 1, 'الباب الثانى: الوراثة', 'yes'), (3, 2, 'الباب الأول: الكيمياء الحيوية', 'yes');
INSERT INTO TblServerVideo VALUES
(1, 1, 'المحاضرة الأولى: الخلية', 'https://www.youtube.com/embed/cell0001', 'غير مرتبط بالشهر', 'مقدمة عن الخلية', 'yes', 'yes', 'online'),
(2, 1, 'المحاضرة الثانية: العضيات', 'https://www.youtube.com/embed/cell0002', 'غير مرتبط بالشهر', 'عضيات الخلية ووظائفها', 'yes', 'yes', 'online'),
(3, 1, 'مراجعة شهر أكتوبر', 'https://www.youtube.com/embed/cell0003', 'شهر أكتوبر', 'مراجعة أونلاين على الباب الأول', 'yes', 'yes', 'online'),
(4, 1, 'حصة السنتر: تدريبات', 'https://www.youtube.com/embed/cell0004', 'شهر أكتوبر', 'تدريبات طلاب السنتر', 'yes', 'yes', 'local'),
(5, 2, 'المحاضرة الأولى: الوراثة', 'https://www.youtube.com/embed/gene0001', 'غير مرتبط بالشهر', 'مقدمة عن الوراثة', 'yes', 'yes', 'online'),
(6, 3, 'المحاضرة الأولى: الكربوهيدرات', 'https://www.youtube.com/embed/chem0001', 'غير مرتبط بالشهر', 'الكربوهيدرات', 'yes', 'yes', 'online');
INSERT INTO TblServerStudentMonth VALUES (1, 1, 'شهر أكتوبر', 'yes');
INSERT INTO TblServerVideoFile VALUES
(1, 1, 'ملخص المحاضرة الأولى', '~/Files/summary1.pdf', 'yes'),
(2, 2, 'ملخص المحاضرة الثانية', '~/Files/summary2.pdf', 'yes'),
(3, 2, 'تدريبات المحاضرة الثانية', '~/Files/exercises2.pdf', 'yes');
INSERT INTO TblServerComment VALUES
(1, 1, 0, 1, 'ذاكروا المحاضرة جيدا قبل الامتحان', '2024-10-01 20:00:00', 'yes'),
(2, 2, 1, 0, 'هل يوجد ملخص للمحاضرة؟', '2024-10-05 19:00:00', 'yes'),
(3, 2, 0, 1, 'نعم، الملخص فى الملفات', '2024-10-05 20:00:00', 'yes');
INSERT INTO TblServerLesson VALUES (1, 1, 'درس الخلية', 'yes'), (2, 2, 'درس الوراثة', 'yes');
INSERT INTO TblServerLevel VALUES (1, 'المستوى الأول', 'yes'), (2, 'المستوى الثانى', 'yes');
INSERT INTO TblQuestion VALUES
(1, NULL, NULL, 'exam', 'choose', 'اختر الاجابة الصحيحة', 'وحدة بناء الكائن الحى هى', '', 'الخلية', 'النسيج', 'العضو', 'الجهاز', 'الخلية', 'yes'),
(2, NULL, NULL, 'exam', 'trueorfalse', 'ضع علامة صح او خطأ', 'الميتوكوندريا هى مصنع الطاقة فى الخلية', '', 'صح', 'خطأ', '', '', 'صح', 'yes'),
(3, NULL, NULL, 'exam', 'question', 'اجب عن السؤال الاتى', 'ما اسم العضية التى تقوم بالبناء الضوئى؟', '', 'البلاستيدات الخضراء', 'البلاستيدة الخضراء', 'الكلوروبلاست', 'chloroplast', 'البلاستيدات الخضراء', 'yes'),
(4, NULL, NULL, 'exam', 'choose', 'اختر الاجابة الصحيحة', 'يحمل الكروموسوم المعلومات', '', 'الوراثية', 'الغذائية', 'الحركية', 'الحسية', 'الوراثية', 'yes'),
(5, NULL, NULL, 'exam', 'trueorfalse', 'ضع علامة صح او خطأ', 'الجدار الخلوى يوجد فى الخلية الحيوانية', '', 'صح', 'خطأ', '', '', 'خطأ', 'yes'),
(6, NULL, NULL, 'exam', 'question', 'اجب عن السؤال الاتى', 'اكتب اسم مركز التحكم فى الخلية', '', 'النواة', 'نواة', 'النواه', 'nucleus', 'النواة', 'yes'),
(7, 1, 1, 'bank', 'choose', '', 'يحيط بالخلية غشاء', '', 'بلازمى', 'خلوى', 'نووى', 'صلب', 'بلازمى', 'yes'),
(8, 1, 1, 'bank', 'choose', '', 'العضية المسؤولة عن تصنيع البروتين هى', '', 'الريبوسوم', 'الفجوة', 'جهاز جولجى', 'الليسوسوم', 'الريبوسوم', 'yes'),
(9, 1, 1, 'bank', 'choose', '', 'تحتوى الخلية النباتية على', '', 'سنتريولات', 'بلاستيدات خضراء', 'أهداب', 'أسواط', 'بلاستيدات خضراء', 'yes'),
(10, 1, 2, 'bank', 'choose', '', 'الانقسام الذى ينتج الخلايا الجنسية هو', '', 'الميتوزى', 'الميوزى', 'الثنائى', 'التبرعم', 'الميوزى', 'yes'),
(11, 1, 2, 'bank', 'choose', '', 'عدد الكروموسومات فى الخلية الجسدية للانسان', '', '23', '44', '46', '48', '46', 'yes');
INSERT INTO TblServerAnswerStudentBank VALUES (1, 1, 7, 'بلازمى', 'yes', '2024-10-06 17:00:00');
INSERT INTO TblServerVideoExam VALUES (1, 1, 10, 'yes');
INSERT INTO TblServerVideoExamQuestion VALUES (1, 1, 1, 1, 'yes'), (2, 1, 2, 1, 'yes'), (3, 1, 3, 1, 'yes');
INSERT INTO TblServerMonthExam VALUES
(1, 1, 'امتحان شهر أكتوبر - السنتر', 'local', 10, 'yes'),
(2, 1, 'امتحان شهر أكتوبر - أونلاين', 'online', 10, 'yes'),
(3, 1, 'امتحان شهر سبتمبر - أونلاين', 'online', 10, 'yes');
INSERT INTO TblServerMonthExamQuestion VALUES
(1, 1, 4, 1, 'yes'), (2, 1, 5, 1, 'yes'), (3, 1, 6, 1, 'yes'),
(4, 2, 4, 1, 'yes'), (5, 2, 5, 1, 'yes'), (6, 2, 6, 1, 'yes'),
(7, 3, 4, 1, 'yes'), (8, 3, 5, 1, 'yes'), (9, 3, 6, 1, 'yes');
INSERT INTO TblServerMonthExamAnswer VALUES
(1, 1, 3, 7, 'الوراثية', 'yes', '2024-09-28 18:00:00', '00:04:10', 'تم انهاء الامتحان من قبل الطالب'),
(2, 1, 3, 8, 'صح', 'yes', '2024-09-28 18:01:00', '00:04:10', 'تم انهاء الامتحان من قبل الطالب'),
(3, 1, 3, 9, 'النواة', 'yes', '2024-09-28 18:02:00', '00:04:10', 'تم انهاء الامتحان من قبل الطالب');
