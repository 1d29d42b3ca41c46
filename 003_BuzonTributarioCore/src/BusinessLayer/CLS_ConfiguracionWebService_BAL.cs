using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Web;

namespace BuzonTributarioCore.BusinessLayer
{
    public class CLS_ConfiguracionWebService_BAL
    {
        public string Url { get; set; }
        public string MethodName { get; set; }
        public bool Encode { get; set; }
        public XmlDocument ResultXML;
        public string ResultString;
        public string DomainName { get; set; }
        public bool SuccessfulProcess { get; set; }
        public Dictionary<string, string> Params { get; set; }

        public CLS_ConfiguracionWebService_BAL()
        {
            Params = new Dictionary<string, string>();
        }

        public CLS_ConfiguracionWebService_BAL(string url)
        {
            Url = url;
            Params = new Dictionary<string, string>();
        }

        public void Invoke()
        {
            try
            {
                var requestXML = GetRequestXML();

                var request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.ContentLength = Encoding.UTF8.GetByteCount(requestXML);

                using (var strwrtr = request.GetRequestStream())
                {
                    using (var stwrtr = new StreamWriter(strwrtr, new UTF8Encoding(false)))
                    {
                        stwrtr.Write(requestXML);
                    }
                }

                using (var sr = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8))
                {
                    var result = sr.ReadToEnd();
                    ResultXML = new XmlDocument();
                    ResultXML.LoadXml(result);
                    ResultString = result;
                }

                SuccessfulProcess = true;
            }
            catch (Exception ex)
            {
                ResultString = "OCurrio un error: " + ex.Message;
                SuccessfulProcess = false;
            }
        }

        public void Invoke(string methodName, Dictionary<string, string> parameters)
        {
            MethodName = methodName;
            Params = parameters;

            Invoke();
        }

        private string GetRequestXML()
        {
            try
            {
                var sb = new StringBuilder();
                sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                sb.Append("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                sb.Append("<soap:Body>");

                if (!string.IsNullOrEmpty(DomainName))
                {
                    sb.Append("<{0} xmlns=\"{1}\">");
                }
                else
                {
                    sb.Append("<{0}>");
                }

                sb.Append("{2}");
                sb.Append("</{0}>");

                sb.Append("</soap:Body>");
                sb.Append("</soap:Envelope>");

                string parameters = "";

                if (Params != null && Params.Count > 0)
                {
                    foreach (var item in Params)
                    {
                        if (Encode)
                        {
                            parameters += string.Format("<{0}>{1}</{0}>", HttpUtility.UrlEncode(item.Key), HttpUtility.UrlEncode(item.Value));
                        }
                        else
                        {
                            parameters += string.Format("<{0}>{1}</{0}>", item.Key, item.Value);
                        }
                    }
                }

                return string.Format(sb.ToString(), MethodName, DomainName, parameters);
            }
            catch (Exception ex)
            {
                throw new Exception("Error al formar solicitud: " + ex.Message);
            }
        }

        public static Data readXML(string schema)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(Data));

                Data result;
                using (TextReader reader = new StringReader(schema))
                {
                    result = (Data)serializer.Deserialize(reader);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("SerializarXML: {0}", ex.Message));
            }
        }

        public static string writeXML(Data config)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Data));
                StringBuilder output = new StringBuilder();
                TextWriter tw = new StringWriter(output);
                serializer.Serialize(tw, config);
                tw.Close();

                return output.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("WriteXML: {0}", ex.Message));
            }
        }

        public static string GenerarXML(object schema, double Timer, int proceso, string email)
        {
            try
            {
                Data xmlObject = readXML(schema.ToString());

                switch (proceso)
                {
                    case 1:
                        xmlObject.SolicitaDevolucion = "true";
                        xmlObject.TimerRespuestaSAT = DateTime.Now.AddMilliseconds(Timer).ToString();
                        xmlObject.RespuestaSAT = "false";
                        xmlObject.EMail = email;
                        break;
                    case 2:
                        xmlObject.SolicitaDevolucion = "true";
                        xmlObject.DeclaraIVA = "0";
                        xmlObject.TimerRespuestaSAT = DateTime.Now.AddMilliseconds(Timer).ToString();
                        xmlObject.RespuestaSAT = "false";
                        xmlObject.EMail = email;
                        break;
                    case 3:
                        xmlObject.RespuestaSAT = "true";
                        xmlObject.TimerRegistraDeposito = DateTime.Now.AddMilliseconds(Timer).ToString();
                        xmlObject.DepositoTerminado = "false";
                        break;
                    case 4:
                        xmlObject.Requerimiento1 = "1";
                        xmlObject.TimerRegistraDeposito = DateTime.Now.AddMilliseconds(Timer).ToString();
                        break;
                    case 5:
                        xmlObject.DepositoTerminado = "0";
                        break;
                    case 6:
                        xmlObject.RespuestaSAT = "true";
                        xmlObject.Requerimiento1 = "2";
                        xmlObject.DepositoTerminado = "false";
                        xmlObject.TimerRegistraDeposito = DateTime.Now.AddMilliseconds(Timer).ToString();
                        break;
                    case 7:
                        xmlObject.Depositado = "2";
                        xmlObject.Req1Terminado = "0";
                        xmlObject.Contestacion1Terminado = "1";
                        xmlObject.DepositoTerminado = "0";
                        xmlObject.VarSolicitaContestacion1Terminado = "";
                        xmlObject.VarRespuesta1Terminado = "";
                        break;
                    case 8:
                        xmlObject.Depositado = "1";
                        xmlObject.Req2Terminado = "0";
                        xmlObject.Contestacion2Terminado = "";
                        xmlObject.DepositoTerminado = "0";
                        xmlObject.VarSolicitaContestacion2Terminado = "";
                        xmlObject.VarRespuesta2Terminado = "";
                        break;
                }

                return writeXML(xmlObject);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GenerarXML: {0}", ex.Message));
            }
        }
    }    

    [XmlRoot(ElementName = "Data")]
    public class Data
    {
        [XmlElement(ElementName = "SolicitaDevolucion")]
        public string SolicitaDevolucion { get; set; }

        [XmlElement(ElementName = "DeclaraIVA")]
        public string DeclaraIVA { get; set; }

        [XmlElement(ElementName = "RespuestaSAT")]
        public string RespuestaSAT { get; set; }

        [XmlElement(ElementName = "Requerimiento1")]
        public string Requerimiento1 { get; set; }

        [XmlElement(ElementName = "Depositado")]
        public string Depositado { get; set; }

        [XmlElement(ElementName = "Req1Terminado")]
        public string Req1Terminado { get; set; }

        [XmlElement(ElementName = "Req2Terminado")]
        public string Req2Terminado { get; set; }

        [XmlElement(ElementName = "Contestacion1Terminado")]
        public string Contestacion1Terminado { get; set; }

        [XmlElement(ElementName = "Contestacion2Terminado")]
        public string Contestacion2Terminado { get; set; }

        [XmlElement(ElementName = "GeneracionAutomatica")]
        public string GeneracionAutomatica { get; set; }

        [XmlElement(ElementName = "DepositoTerminado")]
        public string DepositoTerminado { get; set; }

        [XmlElement(ElementName = "TimerSolicitaDevolucion")]
        public string TimerSolicitaDevolucion { get; set; }

        [XmlElement(ElementName = "TimerRespuestaSAT")]
        public string TimerRespuestaSAT { get; set; }

        [XmlElement(ElementName = "TimerRegistraDeposito")]
        public string TimerRegistraDeposito { get; set; }

        [XmlElement(ElementName = "VarEmpresaOperador")]
        public string VarEmpresaOperador { get; set; }

        [XmlElement(ElementName = "IdDeclaracion")]
        public string IdDeclaracion { get; set; }

        [XmlElement(ElementName = "VarSolicitaDevolucionTerminado")]
        public string VarSolicitaDevolucionTerminado { get; set; }

        [XmlElement(ElementName = "VarRespuestaSATTerminado")]
        public string VarRespuestaSATTerminado { get; set; }

        [XmlElement(ElementName = "VarSolicitaContestacion1Terminado")]
        public string VarSolicitaContestacion1Terminado { get; set; }

        [XmlElement(ElementName = "VarRespuesta1Terminado")]
        public string VarRespuesta1Terminado { get; set; }

        [XmlElement(ElementName = "VarSolicitaContestacion2Terminado")]
        public string VarSolicitaContestacion2Terminado { get; set; }

        [XmlElement(ElementName = "VarRespuesta2Terminado")]
        public string VarRespuesta2Terminado { get; set; }

        [XmlElement(ElementName = "VarDepositoTerminado")]
        public string VarDepositoTerminado { get; set; }

        [XmlElement(ElementName = "eMail")]
        public string EMail { get; set; }

        [XmlAttribute(AttributeName = "xsd", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsd { get; set; }

        [XmlAttribute(AttributeName = "xsi", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsi { get; set; }
    }
}
