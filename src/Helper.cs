/*
 * Extension methods that turn an object into an XML string and back using XmlSerializer. Each call
 * builds a serializer for typeof(T), so the type argument must match on both sides.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

//NOTE: It is a good idea to encrypt XMl and decrypt it when you deseriailze.
public static class Helper
{
    public static string Serialize<T>(this T toSerialize)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
        StringWriter textWriter = new StringWriter();

        xmlSerializer.Serialize(textWriter, toSerialize);
        return textWriter.ToString();
    }

    public static T Deserialize<T>(this string toDeserialize)
    {
        XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
        StringReader textReader = new StringReader(toDeserialize);
        XmlReaderSettings settings = new XmlReaderSettings();
        // With DTDs prohibited and no resolver, input that contains a DTD throws XmlException
        // instead of being expanded, and no external resources are fetched.
        settings.DtdProcessing = DtdProcessing.Prohibit;
        settings.XmlResolver = null;
        using (XmlReader xmlReader = XmlReader.Create(textReader, settings))
        {
            return (T)xmlSerializer.Deserialize(xmlReader);
        }
    }
}
