/*
 * Loads and saves an XML settings file holding database connection settings, a second group of
 * URL, user and email settings, and a list of project entries. LoadConfig and SaveConfig both use
 * a relative path resolved against the process's current directory and create the Config folder
 * first when it is absent. XmlSerializer reads and writes the public fields and properties of this
 * class and its nested classes, so renaming one changes the XML element it maps to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace BuzonTributarioCore.EntityObjects
{
    [Serializable]
    public class CLS_ConfigurationIVA_Info
    {
        #region Attributes

        /// <summary>
        /// A private constant is not written by XmlSerializer; it only fixes where the file lives.
        /// </summary>
        private const string PathFileNameConfig = @"Config\configServerSemaforo.xml";

        public CLS_Server_Info Connection;
        public CLS_ConfigurationPBM_Info ConfigurationPBM;

        public List<CLS_Proyectos_Info> Proyectos;

        #region Inner classes

        public class CLS_Server_Info
        {
            public string Server { get; set; }
            public string User { get; set; }
            public string Password { get; set; }
            public string DataBase { get; set; }

            public string DataBaseBPM { get; set; }
            #region inner class

            public class FieldName
            {
                public const string Server = "Server";
                public const string User = "User";
                public const string Password = "Password";
                public const string DataBase = "DataBase";
            }

            #endregion inner class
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

        #endregion Inner classes

        #endregion Attributes

        #region Methods

        /// <summary>
        /// Creates empty nested objects so a default configuration has non-null Connection,
        /// ConfigurationPBM and Proyectos; XmlSerializer also needs this public parameterless
        /// constructor to deserialize.
        /// </summary>
        public CLS_ConfigurationIVA_Info()
        {
            this.Connection = new CLS_Server_Info();
            this.ConfigurationPBM = new CLS_ConfigurationPBM_Info();
            this.Proyectos = new List<CLS_Proyectos_Info>();
        }

        public static CLS_ConfigurationIVA_Info LoadConfig()
        {
            try
            {
                if (!Directory.Exists("Config")) Directory.CreateDirectory("Config");
                // With no file present, a fresh default instance is returned and nothing is
                // written, so the file appears only after SaveConfig.
                if (File.Exists(PathFileNameConfig))
                {
                    var xmlSerializer = new XmlSerializer(typeof(CLS_ConfigurationIVA_Info));
                    StreamReader strReader = new StreamReader(PathFileNameConfig);
                    CLS_ConfigurationIVA_Info config = (CLS_ConfigurationIVA_Info)xmlSerializer.Deserialize(strReader);
                    strReader.Close();
                    return config;
                }
                return new CLS_ConfigurationIVA_Info();
            }
            catch (Exception ex)
            {
                // Any failure, including malformed XML, reaches the caller as a plain Exception
                // whose message starts with LoadConfig:, and the original exception is not
                // attached as InnerException.
                throw new Exception("LoadConfig: " + ex.Message);
            }
        }

        public static void SaveConfig(CLS_ConfigurationIVA_Info config)
        {
            try
            {
                if (!Directory.Exists("Config")) Directory.CreateDirectory("Config");
                var xmlSerializer = new XmlSerializer(typeof(CLS_ConfigurationIVA_Info));
                // File.Create overwrites an existing file, so each save replaces the whole
                // configuration.
                FileStream fsOutputFile = File.Create(PathFileNameConfig);
                xmlSerializer.Serialize(fsOutputFile, config);
                fsOutputFile.Close();
            }
            catch (Exception ex)
            {
                // Failures are rewrapped the same way as in LoadConfig, with the prefix
                // SaveConfig:.
                throw new Exception("SaveConfig: " + ex.Message);
            }
        }

        #endregion Methods
    }
}
