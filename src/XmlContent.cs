/*
 * Deserializes a translations root element whose repeated text elements each have an id attribute
 * and inner text. For example, <translations><text id="over_play">play</text></translations>
 * parses into one Translation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;

[XmlRoot("translations")]
public class XmlContent
{
	[XmlElement("text")]
	 public List<Translation> texts {get;set;}

	 public static XmlContent Parse(string data)
	 {
			TextReader reader = new StringReader(data);
			 XmlSerializer xmlSerializer = new XmlSerializer(typeof(XmlContent));
			return (XmlContent)xmlSerializer.Deserialize(reader);
	 }
 
	 public class Translation
	 {
		 [XmlAttribute("id")]
		public string id {get;set;}

		[XmlText]
		public string text {get;set;}
	 }
}
