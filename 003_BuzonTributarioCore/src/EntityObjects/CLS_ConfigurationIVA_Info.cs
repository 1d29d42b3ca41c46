/*
 * Loads and saves a settings object as XML in Config/configServerSemaforo.xml, under the current
 * working directory. The object bundles server connection data, PBM settings and a list of project
 * keys by company id. LoadConfig returns a default instance when the file is absent, and
 * SaveConfig overwrites the file with whatever it is given. Both methods create the Config folder
 * first. Both rethrow any failure as a plain Exception whose message is prefixed with the method
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BuzonTributarioCore.EntityObjects
{
    public class CLS_ConfigurationIVA_Info
    {
        #region Constantes
        /// <summary>
        /// The path is relative, so where the file lands depends on the process's current
        /// directory. Path.Combine uses the platform's separator.
        /// </summary>
        private static readonly string PathFileNameConfig = Path.Combine("Config", "configServerSemaforo.xml");
        #endregion

        public CLS_ConfigurationIVA_Info.CLS_Server_Info Connection;
        public CLS_ConfigurationIVA_Info.CLS_ConfigurationPBM_Info ConfigurationPBM;
        public List<CLS_ConfigurationIVA_Info.CLS_Proyectos_Info> Proyectos;

        /// <summary>
        /// XmlSerializer builds instances through this public parameterless constructor. As a
        /// result, a file that lacks an element still leaves that member as the non-null default
        /// set here.
        /// </summary>
        public CLS_ConfigurationIVA_Info()
        {
            Connection = new CLS_ConfigurationIVA_Info.CLS_Server_Info();
            ConfigurationPBM = new CLS_ConfigurationIVA_Info.CLS_ConfigurationPBM_Info();
            Proyectos = new List<CLS_ConfigurationIVA_Info.CLS_Proyectos_Info>();
        }

        public static CLS_ConfigurationIVA_Info LoadConfig()
        {
            try
            {
                if (!Directory.Exists("Config"))
                {
                    Directory.CreateDirectory("Config");
                }

                if (File.Exists(CLS_ConfigurationIVA_Info.PathFileNameConfig))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(CLS_ConfigurationIVA_Info));
                    StreamReader streamReader = new StreamReader(CLS_ConfigurationIVA_Info.PathFileNameConfig);
                    CLS_ConfigurationIVA_Info configurationIvaInfo = (CLS_ConfigurationIVA_Info)xmlSerializer.Deserialize((TextReader)streamReader);
                    streamReader.Close();
                    return configurationIvaInfo;
                }
                // A missing file yields fresh defaults without writing them to disk. Nothing is
                // persisted until SaveConfig is called.
                return new CLS_ConfigurationIVA_Info();
            }
            catch (Exception ex)
            {
                // Only the message text is carried over. The caught exception is not attached as
                // InnerException, so its type and stack trace do not reach the caller.
                throw new Exception("LoadConfig: " + ex.Message);
            }
        }

        public static void SaveConfig(CLS_ConfigurationIVA_Info config)
        {
            try
            {
                if (!Directory.Exists("Config"))
                {
                    Directory.CreateDirectory("Config");
                }

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(CLS_ConfigurationIVA_Info));
                // File.Create truncates an existing file, so each save replaces the whole
                // document.
                FileStream fileStream = File.Create(CLS_ConfigurationIVA_Info.PathFileNameConfig);
                xmlSerializer.Serialize((Stream)fileStream, (object)config);
                fileStream.Close();
            }
            catch (Exception ex)
            {
                throw new Exception("SaveConfig: " + ex.Message);
            }
        }

        public class CLS_Server_Info
        {
            #region FieldName (Class)

            public class FieldName
            {
                public const string Server = "Server";
                public const string User = "User";
                public const string Password = "Password";
                public const string DataBase = "DataBase";
            }

            #endregion

            public string Server { get; set; }

            public string User { get; set; }

            public string Password { get; set; }

            public string DataBase { get; set; }

            public string DataBaseBPM { get; set; }
        }

        public class CLS_ConfigurationPBM_Info
        {
            public string Url { get; set; }

            public string GuidUsuario { get; set; }

            public string Recipient { get; set; }

            public string Dominio { get; set; }

            public string Email { get; set; }
        }

        public class CLS_Proyectos_Info
        {
            public int IdEmpresa { get; set; }

            public string Clave { get; set; }
        }
    }
}
