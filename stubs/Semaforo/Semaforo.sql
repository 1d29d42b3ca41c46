-- Stand-in for the semáforo (Dalnolio) database of the fiscal system that option BTAM (xBTP160010) syncs into: the tables
-- that CLS_SemaforoDevolucionIVA_DAL's queries and the procedures in Procedures/ read and write, in their plainest form.
-- SqlHelper runs this script when it first creates the database that Config\configServerSemaforo.xml names (<DataBase>).
CREATE TABLE DeclaracionEstatus (IdDeclaracionEstatus INTEGER PRIMARY KEY, NombreCorto NVARCHAR(10));
INSERT INTO DeclaracionEstatus VALUES (1, '01'), (2, '02'), (3, '03'), (5, '05'), (6, '06'), (7, '07'), (12, '12');
CREATE TABLE Declaracion (IdDeclaracion INTEGER PRIMARY KEY AUTOINCREMENT, CompId NVARCHAR(50), No_Documento NVARCHAR(100), Descripcion NVARCHAR(500),
    IdDeclaracionEstatus INT REFERENCES DeclaracionEstatus, Fecha_Declaracion DATETIME, Fecha_Presentacion DATETIME, Importe_Presentacion DECIMAL(18, 2),
    Importe_Autorizado DECIMAL(18, 2), Fecha_Autorizacion DATETIME, Importe_Recibido DECIMAL(18, 2), Fecha_Recibido DATETIME, Autor NVARCHAR(100), Auto BIT, Excluir_Semaforo BIT);
CREATE TABLE DeclaracionIncidente (IdDeclaracion INT REFERENCES Declaracion, IncidentNumber INT, ProcessName NVARCHAR(100), ProcessVersion INT, Fecha DATETIME);
CREATE TABLE RequerimientoTipo (IdRequerimientoTipo INTEGER PRIMARY KEY, NombreCorto NVARCHAR(10));
INSERT INTO RequerimientoTipo VALUES (1, 'REQ1'), (2, 'REQ2');
CREATE TABLE Requerimiento (IdRequerimiento INTEGER PRIMARY KEY AUTOINCREMENT, IdDeclaracion INT REFERENCES Declaracion, IdRequerimientoTipo INT REFERENCES RequerimientoTipo,
    No_Requerimiento NVARCHAR(100), Fecha_Requerimiento DATETIME, Fecha_Contestacion DATETIME);
