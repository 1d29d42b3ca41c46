-- Stand-in for the semáforo procedure uspSelValidacionNoRequerimiento: how many requirements of type @RequerimientoTipo whose number
-- starts with @No_Requerimiento declaration @IdDeclaracion already has.
SELECT COUNT(*) AS Total FROM Requerimiento r INNER JOIN RequerimientoTipo t ON t.IdRequerimientoTipo = r.IdRequerimientoTipo
WHERE r.IdDeclaracion = @IdDeclaracion AND t.NombreCorto = @RequerimientoTipo AND r.No_Requerimiento LIKE @No_Requerimiento + '%'
