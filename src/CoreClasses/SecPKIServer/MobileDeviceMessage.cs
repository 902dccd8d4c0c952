/*
 * Base class for messages encoded as ASN.1: a SEQUENCE holding a header SEQUENCE (ENUMERATED type
 * ID, INTEGER version) and a body SEQUENCE. On encoding, getASNMessage calls getASNMessageBody,
 * which has the subclass append its required parameters in fixed order and then its optional ones.
 * On decoding, setASNMsgBody lets the subclass read the required parameters and report where they
 * end. Each component after that point goes through getOptionalParameters to
 * handleOptionalParameter, which subclasses override per tag.
 */
using GalroTo.Utilities.Mathematics;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.CoreClasses.SecPKIServer
{
	public abstract class MobileDeviceMessage
	{
		public enum ASNTag
		{
			kASNTagServerMessage = 0x64,
			kASNTagServerMessageType = 0x65,
			kASNTagIdentityInfoMessage = 0x66,
			kASNTagServerInfoMessage = 0x67,
			kASNTagTicketExpiry = 0x68,
			kASNTagShowAccessPassIcons = 0x69,
			kASNTagSavedInTee = 0x6a,
			kASNTagDeviceModel = 0x6b,
			kASNTagOsVersion = 0x6c,
			kASNTagRestoreCodeOptional = 110,
			kASNTagCreatedByApp = 111, // 0x6f,
			kASNTagTransactionMsg = 0x71,
			kASNTagTransactionMetaInfo = 0x72,
			kASNTagAppBuildNumber = 0x73,
			kASNTagAppOSVersion = 0x74,
			kASNTagAppLanguage = 0x75,
			kASNTagAppOSType = 0x76,
			kASNTagCrTaskId = 0x77,
			kASNTagOptionalEmail = 0x78,

			kASNTagActivateRestore = 121, //0x79, 
			kASNTagRestoreSkipEmailOTP = 0x7a,

			kASNTagDeviceToken = 10001,
			kASNTagPublicKeyType = 10002,
			kASNTagSPriorityCode = 10010,
			kASNTagDeviceIndex = 10020, 
			kASNTagRestorationCode = 10021,
			kASNTagEphemeralRestorationCode = 10022,
			kASNTagRestorationTransactionId = 10023,
			kASNTagDeviceName = 10025,
			kASNTagTestUserPassword = 10026
		};

		/// <summary>
		/// Tags at or above this value count as critical, such as kASNTagDeviceToken (10001); the
		/// base handler logs unknown ones and ignores lower ones silently.
		/// </summary>
		public const int CRITICAL_TAG_RANGE = 10000;

		protected int typeID;
		protected int version;

		/// <summary>
		/// Must return the index of the first body component after the required parameters;
		/// setASNMsgBody starts the optional scan there.
		/// </summary>
		public abstract int getRequiredParameters(ASNSequenceOrSet msgBody);
		public abstract void addRequiredParameters(ASNSequenceOrSet msgBody);

		public MobileDeviceMessage(int typeID, int version)
		{
			this.typeID = typeID;
			this.version = version;
		}

		public int getTypeID()
		{
			return typeID;
		}

		public ASNSequenceOrSet getASNMessage()
		{
			ASNSequenceOrSet message = new ASNSequenceOrSet(true);
			ASNSequenceOrSet msgHeader = new ASNSequenceOrSet(true);
			msgHeader.addComponent(new ASNEnumerated(BigInteger.valueOf(typeID)));
			msgHeader.addComponent(new ASNInteger(BigInteger.valueOf(version)));
			message.addComponent(msgHeader);
			message.addComponent(getASNMessageBody());
			return message;
		}

		public virtual void handleOptionalParameter(ASNTaggedObject taggedParameter)
		{
			// Reached for any tag a subclass does not handle. Tag 10001 is logged as an unknown
			// critical parameter, while tag 0x64 (100) is dropped without a trace.
			if (taggedParameter.getOuterTag() >= CRITICAL_TAG_RANGE)
				Log.write("MobileDeviceMessage : handleOptionalParameter: " +
					"Unknown critical parameter with tag: " + taggedParameter);
		}
		public void getOptionalParameters(ASNSequenceOrSet msgBody, int paramIx)
		{
			for (int i = paramIx; i < msgBody.size(); i++)
			{
				ASNObject paramObj = msgBody.getComponentAt(i);
				// A component that is not tagged is logged and skipped, and the scan goes on with
				// the next component rather than failing.
				if (paramObj is ASNTaggedObject)
				{
					ASNTaggedObject taggedParameter = (ASNTaggedObject)paramObj;
					handleOptionalParameter(taggedParameter);
				}
				else
				{
					Log.write("MobileDeviceMessage : getOptionalParameters: " +
						"Optional parameter is not an ASNTaggedObject");
				}
			}
		}
		public virtual void addOptionalParameters(ASNSequenceOrSet msgBody)
		{
			// nothing to do, not every message has optional parameters
		}

		public void setASNMsgBody(ASNSequenceOrSet msgBody)
		{
			int i = getRequiredParameters(msgBody);
			// When the required parameters fill the whole body, for example 3 required in a body
			// of size 3, no optional scan runs.
			if (i < msgBody.size())
				getOptionalParameters(msgBody, i);
		}

		public ASNSequenceOrSet getASNMessageBody()
		{
			ASNSequenceOrSet msgBody = new ASNSequenceOrSet(true);
			addRequiredParameters(msgBody);
			addOptionalParameters(msgBody);
			return msgBody;
		}

	}
}
