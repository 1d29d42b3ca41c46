using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace BuzonTributarioCore.EntityObjects
{
    /// <summary>
    /// Answer of the BPM web service to a completed workflow step.
    /// </summary>
    public class CLS_Response_Info
    {
        [XmlRoot("CompleteStepResult")]
        public class CLS_CompleteStepResult
        {
            public bool Success { get; set; }
            public string Message { get; set; }
        }

        /// <summary>
        /// Reads an object from the inner XML of a SOAP answer, without its XML namespaces. Null when the text does not hold one.
        /// </summary>
        public static T GetObject<T>(string xml) where T : class
        {
            try
            {
                string plain = Regex.Replace(xml ?? "", @"\sxmlns(:\w+)?=""[^""]*""|(?<=</?)\w+:", "");
                using (var reader = new StringReader(plain))
                    return new XmlSerializer(typeof(T)).Deserialize(reader) as T;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
