using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using BuzonTributarioCore.DataLayer;
using BuzonTributarioCore.EntityObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using BuzonTributarioCore.Classes;

namespace BuzonTributarioCore.BusinessLayer
{
    public class CLS_Comunicado_BAL
    {
        private CLS_Comunicado_DAL comunicadoDAL;

        #region cache
        public string ConnectionString { get; set; }
        public const string TemplateVersion = "1.0.0.7";
        public const string BookName = "BTComunicados";
        private CLS_Book bookBAL;
        private CLS_BookInfo bookInfo;
        #endregion

        public CLS_Comunicado_BAL()
        {
            comunicadoDAL = new CLS_Comunicado_DAL();
            bookBAL = new CLS_Book();
            bookInfo = bookBAL.GetBook(BookName);
        }

        public CLS_Comunicado_BAL(string connectionString)
        {
            ConnectionString = connectionString;
            comunicadoDAL = new CLS_Comunicado_DAL(connectionString);
            bookBAL = new CLS_Book() { ConnectionString = connectionString };
            bookInfo = bookBAL.GetBook(BookName);
        }

        #region book

        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                var book = new CLS_BookInfo
                {
                    Name = BookName,
                    Description = "Almacena la información de los comunicados de la empresa.",
                    Status = CLS_BookInfo.eStatus.Activo
                };

                var template = new CLS_Template
                {
                    Version = TemplateVersion,
                    Description = BookName,
                    Fields = GetTemplateFields()
                };

                var structure = new CLS_BookStructure(AssemblyName, book, "Book", template);

                return structure;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetBookStructure: {0}", ex.Message));
            }
        }

        public CLS_Template_Field_Collection GetTemplateFields()
        {
            var fields = new CLS_Template_Field_Collection();

            var field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "FECHA",
                FieldName = "FechaRecuperacion",
                Description = "Fecha de recuperación",
                Coord_X = 5,
                Coord_Y = 26,
                Width = 112,
                TabIndex = 4,
                ActualizaChecka = true
            };
            fields.Add(field);

            field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "FolioSAT",
                Description = "Folio SAT",
                Coord_X = 5,
                Coord_Y = 46,
                Width = 112,
                TabIndex = 8,
                Length = 150,
                ActualizaChecka = true
            };
            fields.Add(field);

            field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Encabezado",
                Description = "Encabezado",
                Coord_X = 5,
                Coord_Y = 66,
                Width = 112,
                TabIndex = 12,
                Length = 4000,
                ActualizaChecka = true
            };
            fields.Add(field);

            field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Contenido",
                Description = "Contenido",
                Coord_X = 5,
                Coord_Y = 86,
                Width = 112,
                TabIndex = 16,
                Length = 4000,
                ActualizaChecka = true
            };
            fields.Add(field);
            field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "ContenidoHtml",
                Description = "Contenido en HTML",
                Coord_X = 5,
                Coord_Y = 106,
                Width = 112,
                TabIndex = 20,
                Length = 4000,
                ActualizaChecka = true
            };
            fields.Add(field);

            field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "NUMERO",
                FieldName = "Prioridad",
                Description = "Prioridad",
                Coord_X = 5,
                Coord_Y = 126,
                Width = 112,
                TabIndex = 24,
                ActualizaChecka = true
            };
            fields.Add(field);

            field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "NUMERO",
                FieldName = "Leido",
                Description = "Leido",
                Coord_X = 5,
                Coord_Y = 146,
                Width = 112,
                TabIndex = 28,
                ActualizaChecka = true
            };
            fields.Add(field);

            field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "RFCEmpresa",
                Description = "RFC Empresa",
                Coord_X = 5,
                Coord_Y = 166,
                Width = 112,
                TabIndex = 32,
                Length = 4000,
                ActualizaChecka = true
            };
            fields.Add(field);

            field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "FECHA",
                FieldName = "FechaDeteccionLectura",
                Description = "Fecha de deteccion de lectura",
                Coord_X = 5,
                Coord_Y = 186,
                Width = 112,
                TabIndex = 36,
                ActualizaChecka = true
            };
            fields.Add(field);

            field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "UUIDAsociado",
                Description = "UUID Asociado",
                Coord_X = 5,
                Coord_Y = 206,
                Width = 112,
                TabIndex = 36,
                ActualizaChecka = true
            };
            fields.Add(field);

            field = new CLS_Template_Fields()
            {
                SectionType = 'E',
                FieldType = "TEXTO",
                FieldName = "Acuse",
                Description = "Acuse de Comunicado",
                Coord_X = 5,
                Coord_Y = 226,
                Width = 112,
                TabIndex = 40,
                Length = 500,
                ActualizaChecka = true
            };
            fields.Add(field);

            return fields;
        }

        #endregion

        #region indicadores

        private const string _sectionName = "Comunicados";

        public List<CLS_Indicador_Info> CalculateKpis(Action<string, string> progressFunc)
        {
            try
            {
                var kpis = new List<CLS_Indicador_Info>();

                progressFunc(_sectionName, "Actualizando Indicadores");

                #region actualizacion

                var ultimaBitacora = new CLS_Bitacora_BAL().GetLastSucessOrDefaultRecordByProcessType(CLS_Bitacora_Info.SyncProcessType.Comunicados);
                var ok = ultimaBitacora != null && ultimaBitacora.InitialDate.ToShortDateString() == DateTime.Now.ToShortDateString();

                var kpi = new CLS_Indicador_Info
                {
                    Clave = "Communique_0",
                    Seccion = _sectionName,
                    Nombre = "Actualización de datos",
                    Ok = ok,
                    Observacion = ultimaBitacora == null ? "Se requiere sincronizar la información" : $"Ultima sincronización {ultimaBitacora.InitialDate.ToString("D", new CultureInfo("es-MX"))}. {ultimaBitacora?.Observation}",
                    UltimaVerificacion = DateTime.Now
                };

                kpis.Add(kpi);

                #endregion

                #region prioridad alta
                // prioridad alta 
                // kpi rojo: 1 o más comunicados sin abrir
                var (alta, media, baja) = comunicadoDAL.GetCountCommuniques();

                var even = alta > 0;

                kpi = new CLS_Indicador_Info
                {
                    Clave = "Communique_1",
                    Seccion = _sectionName,
                    Nombre = "Comunicados prioridad alta",
                    Ok = !even,
                    Observacion = even ? alta == 1 ? $"1 comunicado con prioridad alta sin leer." : $"{alta} comunicados con prioridad alta sin leer" : "",
                    UltimaVerificacion = DateTime.Now
                };

                kpis.Add(kpi);

                #endregion

                #region media
                // prioridad media
                // kpi rojo: 1 o más comunicados sin abrir

                var odd = media > 0;

                kpi = new CLS_Indicador_Info
                {
                    Clave = "Communique_2",
                    Seccion = _sectionName,
                    Nombre = "Comunicados prioridad media",
                    Ok = !odd,
                    Observacion = odd ? media == 1 ? $"1 comunicado con prioridad media sin leer." : $"{media} comunicados con prioridad media sin leer" : "",
                    UltimaVerificacion = DateTime.Now
                };

                kpis.Add(kpi);
                #endregion

                #region baja
                // prioridad baja

                var low = baja > 0;

                kpi = new CLS_Indicador_Info
                {
                    Clave = "Communique_3",
                    Seccion = _sectionName,
                    Nombre = "Comunicados prioridad baja",
                    Ok = true,
                    Observacion = low ? baja == 1 ? $"1 comunicado con prioridad baja sin leer." : $"{baja} comunicados con prioridad baja sin leer" : "",
                    UltimaVerificacion = DateTime.Now
                };

                kpis.Add(kpi);

                #endregion

                return kpis;
            }
            catch (Exception ex)
            {
                throw new Exception("CalculateKpis: " + ex.Message);
            }
        }

        #endregion

        #region metodos

        public int Save(CLS_Comunicado_Info comunicadoInfo)
        {
            try
            {
                if (comunicadoInfo == null)
                {
                    throw new Exception("No recibí el parámetro correcto para guardar los datos.");
                }

                if (comunicadoInfo.Id == 0)
                {
                    return comunicadoDAL.Insert(comunicadoInfo);
                }
                else
                {
                    comunicadoDAL.Update(comunicadoInfo);
                    return comunicadoInfo.Id;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Save: {0}", ex.Message));
            }
        }

        public int DeleteLogic(int id)
        {
            try
            {
                return comunicadoDAL.DeleteLogic(id);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("DeleteLogic: {0}", ex.Message));
            }
        }

        public CLS_Comunicado_Info GetEntityObject(int id)
        {
            try
            {
                return comunicadoDAL.GetEntityObject(id);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }
        public CLS_Comunicado_Info GetEntityObject(string FolioSAT)
        {
            try
            {
                return comunicadoDAL.GetEntityObject(FolioSAT);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        public List<CLS_Comunicado_Info> GetEntityObjects()
        {
            try
            {
                return comunicadoDAL.GetEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjects: {0}", ex.Message));
            }
        }

        public List<CLS_Comunicado_Info> GetEntityObjectsByDateRange(DateTime StartDate, DateTime EndDate)
        {
            try
            {
                return comunicadoDAL.GetEntityObjectsByDateRange(StartDate, EndDate);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObjects: {0}", ex.Message));
            }
        }

        public List<CLS_Comunicado_Info> GetPriorityEntityObjects()
        {
            try
            {
                return comunicadoDAL.GetPriorityEntityObjects();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetPriorityEntityObjects: {0}", ex.Message));
            }
        }

        public void OpenAttachment(CLS_Comunicado_Info comunicadoInfo)
        {
            try
            {
                var path = DownloadLocalAttachment(comunicadoInfo);

                var process = new Process();
                process.StartInfo.FileName = path;
                process.Start();
            }
            catch (Exception ex)
            {
                throw new Exception("OpenAttachment: " + ex.Message);
            }
        }

        public string DownloadLocalAttachment(CLS_Comunicado_Info comunicadoInfo)
        {
            try
            {
                var path = Path.Combine(Environment.CurrentDirectory, "Temp", comunicadoInfo.Acuse);

                if (!File.Exists(path))
                {
                    var Bytes = new CLS_FileFieldAttachmentBAL() { ConnectionString = ConnectionString }.GetFileData(bookInfo.Id, "E", comunicadoInfo.Id, "Acuse");
                    File.WriteAllBytes(path, Bytes);
                }
                return path;
            }
            catch (Exception ex)
            {
                throw new Exception("DownloadLocalAttachment: " + ex.Message);
            }
        }

        public bool ChangeContentColumnLength()
        {
            try
            {
                return comunicadoDAL.ChangeContentColumnLength();
            }
            catch (Exception ex)
            {
                throw new Exception("ChangeContentColumnLength: " + ex.Message);
            }
        }

        public int GetLastId()
        {
            try
            {
                return comunicadoDAL.GetLastId();
            }
            catch (Exception exc)
            {
                throw new Exception("GetLastId: " + exc.Message);
            }
        }

        public void SaveFiles(CLS_Comunicado_Info ComunicadoInfo)
        {
            try
            {
                var fileData = File.ReadAllBytes(ComunicadoInfo.Acuse);
                var info = new CLS_FileFieldAttachInfo
                {
                    FileName = ComunicadoInfo.Acuse,
                    FileSize = fileData.Length,
                    FileData = fileData,
                    ContentType = ".pdf",
                    BookId = bookInfo.Id,
                    SectionType = "E",
                    FieldName = "Acuse",
                    RowId = ComunicadoInfo.Id,
                    UserInitials = LORVAVEX.EVRERA.GLOBAL.gUsuario.Iniciales,
                    UploadDate = DateTime.Now
                };

                var bal = new CLS_FileFieldAttachmentBAL() { ConnectionString = ConnectionString };
                bal.Save(info);

                File.Delete(ComunicadoInfo.Acuse);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SaveFilesFromComunicados: {0}", ex.Message));
            }
        }

        public bool Exists(string folioSAT)
        {
            try
            {
                return comunicadoDAL.Exists(folioSAT);
            }
            catch (Exception ex)
            {
                throw new Exception("Exists: " + ex.Message);
            }
        }

        public static CLS_Comunicado_Info.Priority GetPriority(string Encabezado)
        {
            try
            {
                if (!string.IsNullOrEmpty(Encabezado))
                {
                    if (Encabezado.Contains("requerimiento") ||
                        (Encabezado.Contains("cumple") && Encabezado.Contains("obligaciones")) ||
                        Encabezado.Contains("fiscales") ||
                        Encabezado.Contains("vehiculares")
                    )
                    {
                        return CLS_Comunicado_Info.Priority.Alta;
                    }
                    else if ((Encabezado.Contains("respuesta") && Encabezado.Contains("registro")) || Encabezado.Contains("actualización"))
                    {
                        return CLS_Comunicado_Info.Priority.Baja;
                    }
                    else
                    {
                        return CLS_Comunicado_Info.Priority.Media;
                    }
                }
                else
                {
                    return CLS_Comunicado_Info.Priority.Baja;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetPriority: {0}", ex.Message));
            }
        }

        public List<CLS_Comunicado_Info> GetCommuniquesByFiel(CLS_FielTemporalInfo fiel, string connectionString, out string errorMessage)
        {
            try
            {
                errorMessage = string.Empty;

                var satComunicados = new CLS_SATComunicados
                {
                    ConnectionString = connectionString,
                    OnlySearch = true
                };
                satComunicados.Start(fiel);

                if (string.IsNullOrWhiteSpace(satComunicados.ErrorMessage))
                {
                    if (satComunicados.Comunicados != null && satComunicados.Comunicados.Count > 0)
                    {
                        return satComunicados.Comunicados;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    throw new Exception(satComunicados.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }



        #endregion
    }
}
