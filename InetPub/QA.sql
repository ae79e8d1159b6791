CREATE TABLE Questions (questionID INTEGER PRIMARY KEY AUTOINCREMENT, classID INTEGER, proposer TEXT, receiver TEXT, Q_description TEXT, Q_figure BIT, Q_Canvas BLOB, reply_count INTEGER DEFAULT 0);
CREATE TABLE Answers (questionID INTEGER, classID INTEGER, proposer TEXT, receiver TEXT, A_description TEXT, A_figure BIT, A_Canvas BLOB);
CREATE TABLE PublicQuestions (questionID INTEGER PRIMARY KEY AUTOINCREMENT, classID INTEGER, proposer TEXT, receiver TEXT, Q_description TEXT, Q_figure BIT, Q_Canvas BLOB, vote_count INTEGER DEFAULT 0);
CREATE VIEW Q_A AS SELECT Questions.questionID, Q_Canvas, A_Canvas FROM Questions LEFT JOIN Answers ON Answers.questionID = Questions.questionID;
