CREATE TABLE QuizData (OwnerID TEXT, QuizGroup TEXT, Num INTEGER, Question TEXT, ChoiceA TEXT, ChoiceB TEXT, ChoiceC TEXT, ChoiceD TEXT, Ans TEXT, Havepics BIT, Picture BLOB, UpdateTime DATETIME);
CREATE TABLE QuizSch (ClassID INTEGER, OwnerID TEXT, QuizGroup TEXT, Num INTEGER, TimeNum INTEGER);
CREATE TABLE QuizAns (ClassID INTEGER, OwnerID TEXT, QuizGroup TEXT, Num INTEGER, StudentID TEXT, StudentAns TEXT, Correct BIT);
