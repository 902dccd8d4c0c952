using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using GalroTo.Utilities.Mathematics;
using System;

namespace BrariTro.Messages
{
	public class AccountAccessMsg : ElleBexIDMsg
	{
		private string userID;
		private int keyID;
		private UInt32 deviceID;

		/// <summary>
		/// deviceIndex is kept as the device ID. Zero means no device and is never sent, and the
		/// four-argument constructor always uses zero.
		/// </summary>
		public AccountAccessMsg(int theTypeID, int theVersion, string userID, int keyID, UInt32 deviceIndex) : base(theTypeID, theVersion)
		{
			this.userID = userID;
			this.keyID = keyID;
			this.deviceID = deviceIndex;
		}

		public AccountAccessMsg(int theTypeID, int theVersion, string userID, int keyID) : base(theTypeID, theVersion)
		{
			this.userID = userID;
			this.keyID = keyID;
			this.deviceID = 0;
		}

		/** Method that adds required parameters to the asn sequence object.
		 * @param msgBody ASNSequenceOrSet that represents the instance of this asn sequence message
		 */
		public override void addRequiredParameters(ASNSequenceOrSet msgBody)
		{
			/* Add super class parameters first */
			base.addRequiredParameters(msgBody);

			// These come after the base class fields, user ID before key ID, because the sequence
			// is read by position.
			msgBody.addComponent(new ASNUTF8String(this.userID));
			msgBody.addComponent(new ASNInteger(BigInteger.valueOf(this.keyID)));
		}

		public override void addOptionalParameters(ASNSequenceOrSet msgBody)
		{
			/* Add super class parameters first */
			base.addOptionalParameters(msgBody);

			// Tag 10020 is added only for a non-zero device ID, after any optional fields from the
			// base class.
			if (deviceID > 0)
			{
				ASNInteger deviceID = new ASNInteger(BigInteger.valueOf(this.deviceID));
				msgBody.addComponent(new ASNTaggedObject(deviceID, 10020, true));
			}
		}
	}
}
