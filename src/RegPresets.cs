/*
 * Converts objects to and from XML text with XmlSerializer, using UTF-8 in both directions. Both
 * methods report failures through AppHelper.ErrorHandler without rethrowing, so callers get an
 * empty string or null instead of an exception.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace AlriNo
{
    /// <summary>
    /// RegPresets
    /// </summary>
    [Serializable()]
    public class RegPresets
    {
        /// <summary>
        /// Get Xml
        /// </summary>
        public static string GetXml(object data)
        {
            string xml = "";
            try
            {
                using (MemoryStream output = new MemoryStream())
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(data.GetType());
                    xmlSerializer.Serialize(output, data);
                    // The bytes the serializer wrote are decoded as UTF-8. XmlSerializer can only
                    // handle data whose type is public and has a public parameterless constructor.
                    xml = Encoding.UTF8.GetString(output.ToArray());
                }
            }
            catch (Exception exc)
            {
                AppHelper.ErrorHandler(exc, false);
            }
            return xml;
        }

        /// <summary>
        /// Get Object
        /// </summary>
        public static object GetObject(string xml, Type type)
        {
            try
            {
                // Null or empty input returns null without reporting an error.
                if (!string.IsNullOrEmpty(xml))
                {
                    using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // Caps entity expansion at 2048 characters and skips DTDs instead of
                        // processing them. The caller must cast the returned object to the
                        // requested type.
                        settings.MaxCharactersFromEntities = 2048L;
                        settings.DtdProcessing = DtdProcessing.Ignore;

                        using (XmlReader reader = XmlReader.Create(ms, settings))
                        {
                            XmlSerializer xmlSerializer = new XmlSerializer(type);
                            return xmlSerializer.Deserialize(reader);
                        }
                    }

                }
            }
            catch (Exception exc)
            {
                AppHelper.ErrorHandler(exc, false);
            }
            return null;
        }
    }
}
