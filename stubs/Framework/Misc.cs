// Stand-in for the framework's projects (project.sys), background callbacks and small helpers (CLS_Image, CLS_Json).
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects;

namespace LORVAVEX.MINETRA.CoreFoundation.CHK_NET.EntityObjects
{
    /// <summary>One company (project) of the installation: its server, login and database names.</summary>
    public class CLS_ProjectInfo
    {
        public int Id { get; set; }
        public string ConfigurationName { get; set; }
        public string PasswordServer { get; set; }
        public string PasswordUser { get; set; }
        public string PasswordPassword { get; set; }
        public string EbookDatabase { get; set; }
        public string PasswordDatabase { get; set; }
        public string EstuderDatabase { get; set; }
        public int IdSerial { get; set; }
        public string LicenseObjectId { get; set; }
        public string LicenseSerial { get; set; }
    }

    public class CLS_ConnectionStrings
    {
        public string SystemConnectionString { get; set; }
        public string PassConnectionString { get; set; }
        public string EstuderConnectionString { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.Chk_Net.BusinessLayer
{
    /// <summary>The projects listed in project.sys (the XML form of a list of CLS_ProjectInfo) in the working folder.</summary>
    public class CLS_Project
    {
        public const string FileName = "project.sys";

        public List<CLS_ProjectInfo> DeserializeProjects()
        {
            string path = Path.Combine(Environment.CurrentDirectory, FileName);
            if (!File.Exists(path)) return null;
            using (var reader = new StreamReader(path))
                return (List<CLS_ProjectInfo>)new XmlSerializer(typeof(List<CLS_ProjectInfo>)).Deserialize(reader);
        }

        /// <summary>The project with that id, or null.</summary>
        public CLS_ProjectInfo GetProjectFromSys(int id) => DeserializeProjects()?.FirstOrDefault(p => p.Id == id);

        /// <summary>The project's connection strings, in the form the settings build them.</summary>
        public CLS_ConnectionStrings GetConnectionStringsObject(CLS_ProjectInfo project)
        {
            if (project == null) return null;
            string Build(string database) => string.IsNullOrEmpty(project.PasswordUser)
                ? $"Persist Security Info=False; Integrated Security=True; Initial Catalog={database}; Server={project.PasswordServer}"
                : $"server={project.PasswordServer};uid={project.PasswordUser};pwd={project.PasswordPassword};database={database}";
            return new CLS_ConnectionStrings
            {
                SystemConnectionString = Build(project.EbookDatabase),
                PassConnectionString = Build(project.PasswordDatabase),
                EstuderConnectionString = Build(project.EstuderDatabase)
            };
        }
    }
}

namespace LORVAVEX.EVRERA.BackgroundTask
{
    public class CLS_BackgroundResponseInfo
    {
        public string StepCustom { get; set; }
        public string MssgGral { get; set; }
        public string MssgDet { get; set; }
        public string MssgError { get; set; }
        public string StrValue { get; set; }
        public int IntValue { get; set; }
        public DataTable TableValue { get; set; }
        public object Obj { get; set; }
    }

    public class CLS_BackgroundResponse : EventArgs
    {
        public CLS_BackgroundResponse(CLS_BackgroundResponseInfo response) => Response = response;

        public CLS_BackgroundResponseInfo Response { get; }
    }

    /// <summary>Runs work on a background thread and raises its events on the thread that created the callback (the UI thread).</summary>
    public class CLS_BackgroundCallBack
    {
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        public delegate void GralCallBackEventHandler(object sender, CLS_BackgroundResponse e);

        public event GralCallBackEventHandler GralCallBack;

        public void RunMethod(Thread thread)
        {
            thread.IsBackground = true;
            thread.Start();
        }

        public void FireEvent(CLS_BackgroundResponseInfo info)
        {
            if (context == null || context == SynchronizationContext.Current) GralCallBack?.Invoke(this, new CLS_BackgroundResponse(info));
            else context.Send(_ => GralCallBack?.Invoke(this, new CLS_BackgroundResponse(info)), null);
        }
    }
}

namespace LORVAVEX.EVRERA.Clases
{
    public static class CLS_Image
    {
        public static byte[] ConvertImageToByteArray(Image image, ImageFormat format)
        {
            if (image == null) return null;
            using (var stream = new MemoryStream())
            {
                image.Save(stream, format);
                return stream.ToArray();
            }
        }
    }
}

namespace LORVAVEX.EVRERA.BusinessLayer
{
    public static class CLS_Json
    {
        public static string SerializeObject(object value) => Newtonsoft.Json.JsonConvert.SerializeObject(value);
    }
}
