CREATE TABLE [dbo].[Table] (
    [Id] INT NOT NULL PRIMARY KEY,
    [NazwaUżytkownika] NVARCHAR(256) NOT NULL,
    [Treść] NVARCHAR(MAX) NOT NULL,
    [Data] DATETIME NOT NULL,
    [AdresIP] NVARCHAR(16) NOT NULL
);
