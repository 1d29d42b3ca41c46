-- Stand-in for the semáforo procedure uspInsRequerimiento: records requirement @No_Requerimiento of type @RequerimientoTipo (REQ1, REQ2)
-- of declaration @IdDeclaracion, with its requirement and answer dates.
INSERT INTO Requerimiento (IdDeclaracion, IdRequerimientoTipo, No_Requerimiento, Fecha_Requerimiento, Fecha_Contestacion)
SELECT @IdDeclaracion, IdRequerimientoTipo, @No_Requerimiento, @Fecha_Requerimiento, @Fecha_Contestacion FROM RequerimientoTipo WHERE NombreCorto = @RequerimientoTipo
