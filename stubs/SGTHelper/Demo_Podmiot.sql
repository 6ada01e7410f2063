-- Stand-in for the ERP's (Subiekt GT's) automation layer: the SQL Server side of the sample company
-- "Demo_Podmiot" (Podmioty/Demo_Podmiot.xml), i.e. the database the Start tab lists and the one table
-- it reads the operators from. Run it once on the SQL Server, e.g. sqlcmd -S localhost -E -i Demo_Podmiot.sql
IF DB_ID(N'Demo_Podmiot') IS NULL
    CREATE DATABASE [Demo_Podmiot];
GO

USE [Demo_Podmiot];
GO

IF OBJECT_ID(N'[dbo].[pd_Uzytkownik]', N'U') IS NULL
    CREATE TABLE [dbo].[pd_Uzytkownik]
    (
        [uz_Id] int NOT NULL PRIMARY KEY,
        [uz_Identyfikator] nvarchar(50) NOT NULL,
        [uz_Nazwisko] nvarchar(50) NULL,
        [uz_Imie] nvarchar(50) NULL
    );
GO

DECLARE @Id int = 1;
DECLARE @Identyfikator nvarchar(50) = N'Szef';
DECLARE @Nazwisko nvarchar(50) = N'Kowalski';
DECLARE @Imie nvarchar(50) = N'Jan';

IF NOT EXISTS (SELECT 1 FROM [dbo].[pd_Uzytkownik] WHERE [uz_Id] = @Id)
    INSERT INTO [dbo].[pd_Uzytkownik] ([uz_Id], [uz_Identyfikator], [uz_Nazwisko], [uz_Imie])
    VALUES (@Id, @Identyfikator, @Nazwisko, @Imie);
GO
