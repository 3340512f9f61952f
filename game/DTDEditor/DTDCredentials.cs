/*
 * Serializable credential record that maps platform, key and secret to XML attributes, with a
 * parameterless constructor, which XmlSerializer needs to create instances.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace DTDEditor {
	[System.Serializable]
	public class DTDCredentials {

		[XmlAttribute("platform")]
		public DTDPlatform Platform;

		[XmlAttribute("key")]
		public string Key;

		[XmlAttribute("secret")]
		public string Secret;

		public DTDCredentials() {
			
			Platform = DTDPlatform.Android;
			Key = string.Empty;
			Secret = string.Empty;
		}

		public DTDCredentials(DTDPlatform platform, string key, string secret) {
			Platform = platform;
			Key = key;
			Secret = secret;
		}
	}
}
