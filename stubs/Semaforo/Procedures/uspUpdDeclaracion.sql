-- Stand-in for the semáforo procedure uspUpdDeclaracion: updates declaration @IdDeclaracion with the values given (a parameter
-- left out keeps its column). @Estatus_Declaracion is the short name (NombreCorto) of its new status, another text keeps the status.
UPDATE Declaracion SET
    No_Documento = ISNULL(@No_Documento, No_Documento),
    Descripcion = ISNULL(@Descripcion, Descripcion),
    Importe_Presentacion = ISNULL(@Importe_Presentacion, Importe_Presentacion),
    Fecha_Presentacion = ISNULL(@Fecha_Presentacion, Fecha_Presentacion),
    Autor = ISNULL(@Autor, Autor),
    Excluir_Semaforo = ISNULL(@ExcluirSemaforo, Excluir_Semaforo),
    IdDeclaracionEstatus = ISNULL((SELECT IdDeclaracionEstatus FROM DeclaracionEstatus WHERE NombreCorto = @Estatus_Declaracion), IdDeclaracionEstatus),
    Importe_Autorizado = ISNULL(@Importe_Autorizado, Importe_Autorizado),
    Fecha_Autorizacion = ISNULL(@Fecha_Autorizacion, Fecha_Autorizacion),
    Importe_Recibido = ISNULL(@Importe_Recibido, Importe_Recibido),
    Fecha_Recibido = ISNULL(@Fecha_Recibido, Fecha_Recibido)
WHERE IdDeclaracion = @IdDeclaracion
