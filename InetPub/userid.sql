CREATE TABLE data1 (ID INTEGER PRIMARY KEY AUTOINCREMENT, UserID TEXT, UserPW TEXT);
INSERT INTO data1 (UserID, UserPW) VALUES ('Larkin', 'teacher'), ('Amy', 'amy'), ('Ben', 'ben'), ('Cindy', 'cindy');
