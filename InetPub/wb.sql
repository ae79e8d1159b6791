CREATE TABLE WBInfor (wbID INTEGER, activator TEXT, wbName TEXT, memberList TEXT);
CREATE TABLE wbFigure (wbID INTEGER, figureIndex INTEGER, myFigure BLOB);
CREATE TABLE WBContent (wbMsgID INTEGER PRIMARY KEY AUTOINCREMENT, wbID INTEGER, wbMsg BLOB, wbCol BLOB, width INTEGER, erase BIT, myguid TEXT);
