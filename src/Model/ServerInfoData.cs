using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using System;
using System.IO;

namespace BrariTro.Model
{
	/// <summary>
	/// Server information read from an ASN.1 sequence. Version, server name, ElleBexID version and
	/// SecPKI version come first in a fixed order, then an optional logo (tag 1) and info message
	/// (tag 2).
	/// </summary>
	public class ServerInfoData
	{
		public const int kASNTagServerLogoPNGImageData = 1;       // TaggedObject implicit ASNOctetString
		public const int kASNTagServerInfoMessage = 2;       // TaggedObject implicit ASNUTF8String

		public const int kASNSequenceVersion1_0 = 0x010000; // Sequence version 1.0 (Major version 1, minor version 0)
		public const int kASNCurrentSequenceVersion = ServerInfoData.kASNSequenceVersion1_0;

		private int asnSequenceVersion;
		private String serverName;
		private int elleBexIDVersion;
		private String secPKIVersion;
		private byte[] serverLogoImage;
		private String serverInfoMessage;

		/// <summary>
		/// On null input, a wrong-typed fixed field or a too-new version, this logs and stops
		/// early, leaving the later fields null or 0. Logo and message stay null unless their tags
		/// appear.
		/// </summary>
		public ServerInfoData(ASNSequenceOrSet asnSequence)
		{
            if (asnSequence == null)
            {
				Log.write("ServerInfoData : asnSequence is not an ASNSequenceOrSet");
				return;
			}
			int currentObject = 0;

			/* Get version number */
			ASNObject asnObject = asnSequence.getComponentAt(currentObject++);
			if(asnObject is ASNInteger) {
				asnSequenceVersion = ((ASNInteger) (asnObject)).getValue().intValue();
			}
			else {
				Log.write("ServerInfoData : The parameter versionNumber is not an ASNInteger");
				return;
			}

			// Only versions above 1.0 are rejected.
			if((asnSequenceVersion) > kASNSequenceVersion1_0) {
				Log.write("ServerInfoData : The version of this user info sequence is too new: "
						+ asnSequenceVersion + " > " + kASNSequenceVersion1_0);
				return;
			}

			/* Get Service Name */
			asnObject = asnSequence.getComponentAt(currentObject++);
			if(asnObject is ASNUTF8String) {
				serverName = ((ASNUTF8String) (asnObject)).toString();
			}
			else {
				Log.write("ServerInfoData : The parameter serverName is not an ASNUTF8String");
				return;
			}

			/* Get ElleBexID Version */
			asnObject = asnSequence.getComponentAt(currentObject++);
			if(asnObject is ASNInteger) {
				elleBexIDVersion = ((ASNInteger) (asnObject)).getValue().intValue();
			}
			else {
				Log.write("ServerInfoData : The parameter elleBexIDversion is not an ASNInteger");
				return;
			}

			/* Get SecPKI Version */
			asnObject = asnSequence.getComponentAt(currentObject++);
			if(asnObject is ASNUTF8String) {
				secPKIVersion = ((ASNUTF8String) (asnObject)).toString();
			}
			else {
				Log.write("ServerInfoData : The parameter secPKIVersion is not an ASNUTF8String");
				return;
			}

			/* Parse Tagged Objects */
            for (int i = currentObject; i < asnSequence.size(); i++)
            {
				asnObject = asnSequence.getComponentAt(i);
				// Non-tagged entries, unknown tags and contents that fail to parse are logged and
				// skipped. A repeated tag replaces the earlier value.
				if(asnObject is ASNTaggedObject) {

					/* Cast to TaggedObject */
					ASNTaggedObject asnTaggedObject = (ASNTaggedObject) asnObject;
                    try
                    {
						/* Get Tag */
						int tag = asnTaggedObject.getOuterTag();
                        switch (tag)
                        {

							case 1: {

								/* Get contents */
								ASNOctetString image = (ASNOctetString)asnTaggedObject.
										getImplicitUnderlyingObject(ASNOctetString.kASNAnnotation);

								/* Remember */
								serverLogoImage = image.getValueDer();
								break;
							}
							case 2: {

								/* Get contents */
								ASNUTF8String message = (ASNUTF8String)asnTaggedObject.
										getImplicitUnderlyingObject(ASNUTF8String.kASNAnnotation);

								/* Remember */
								serverInfoMessage = message.toString();
								break;
							}
							default: {
								Log.write("ServerInfoData : Object with unknown tag found");
								break;
							}
						}
					} catch (FormatException) {
						Log.write("ServerInfoData : ParseException");
					} catch(IOException) {
						Log.write("ServerInfoData : IOException");
					}
				} else {
					Log.write("ServerInfoData : The parameter is not an ASNTaggedObject");
				}
			}
		}


		/* Return the ElleBexID merchant info message (text only) */
		public String getServerInfoMessage() {
			return serverInfoMessage;
		}

		/* Return the ElleBexID merchant service name */
		public String getServerName() {
			return serverName;
		}

		/* Return the ElleBexID version */
		public int getElleBexIDVersion() {
			return elleBexIDVersion;
		}

		/* Return the SecPKI version */
		public String getSecPKIVersion() {
			return secPKIVersion;
		}

		/* Return the ElleBexID merchant info image (PNG format) */
		public byte[] getServerLogoImage() {
			// Returns the stored array itself, so a caller's changes to it are seen by this
			// object.
			return serverLogoImage;
		}
	}
}
