-- Stand-in for the semáforo procedure uspInsDeclaracion: creates the declaration of company @IdEmpresa and returns its IdDeclaracion.
INSERT INTO Declaracion (No_Documento, Descripcion, CompId, Importe_Presentacion, Fecha_Presentacion, Fecha_Declaracion, Autor, Auto, Excluir_Semaforo)
VALUES (@No_Documento, @Descripcion, @IdEmpresa, @Importe_Presentacion, @Fecha_Presentacion, @Fecha_Declaracion, @Autor, @Auto, @ExcluirSemaforo);
SELECT last_insert_rowid() AS IdDeclaracion;
