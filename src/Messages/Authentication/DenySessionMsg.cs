/*
 * Deny-session request with message type 31 and version 1; after the AccountAccessMsg required
 * fields it appends the session ID as an integer.
 */
using GalroTo.Utilities.Mathematics;
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.Authentication {
    public class DenySessionMsg : AccountAccessMsg {

	long sessionId;

			/// <summary>
			/// Omits the device ID and uses the base overload without it.
			/// </summary>
			public DenySessionMsg(string theUserID, int theKeyID, long theSessionID) : base(31, 1, theUserID, theKeyID) {
				sessionId = theSessionID;
			}

			public DenySessionMsg(string theUserID, int theKeyID, long theSessionID, uint deviceID) : base(31, 1, theUserID, theKeyID, deviceID) {
				sessionId = theSessionID;
			}

			public override void addRequiredParameters(ASNSequenceOrSet msgBody)
			{
				// Important! Call the parent class function first!
				base.addRequiredParameters(msgBody);

				msgBody.addComponent(new ASNInteger(new BigInteger("" + sessionId)));
			}
		}
	}
