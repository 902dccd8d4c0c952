/*
 * Holds one authentication session read from an ASN.1 sequence and can write it back in the same
 * layout. The constructor reads five fixed components in order (version, service ID, session ID,
 * user ID, last-use time) and then scans the trailing tagged objects for optional address,
 * country, auth state and browser name. getASNSequence writes the fixed part in that order and
 * adds each optional tag only when its field is set. The read-only string properties format fields
 * for display, and service and state text comes from ElleBexerAppProperties lookups.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using System;
using System.Linq;

namespace BrariTro.Model
{
	public class ElleBexIDSession
	{
		public const int kASNSequenceVersion1_0 = 0x010000; // Sequence version 1.0 (Major version 1, minor version 0)
		public const int kASNCurrentSequenceVersion = ElleBexIDSession.kASNSequenceVersion1_0;

		/// <summary>
		/// getASNSequence writes these constants, but the constructor's switch matches the literals
		/// 1 to 4, so a renumbered tag must be changed in both places.
		/// </summary>
		public const int kASNTagClientNetworkAddress = 1;       // TaggedObject implicit ASNUTF8String
		public const int kASNTagClientNetworkCountry = 2;       // TaggedObject implicit ASNUTF8String
		public const int kASNTagAuthSessionState = 3;           // TaggedObject implicit ASNInteger
		public const int kASNTagClientBrowserName = 4;             // TaggedObject implicit ASNUTF8String

		/// <summary>
		/// Set only by the constructor; setPropertyValue does not copy it and getASNSequence writes
		/// kASNSequenceVersion1_0 instead.
		/// </summary>
		private int asnSequenceVersion;
		private int serviceID;
		private String sessionID;
		private String elleBexID;
		/// <summary>
		/// Milliseconds since 1970-01-01, which getLastUseTime turns into a date string.
		/// </summary>
		private long lastUseTime;
		private String clientNetworkAddress = null;
		private String clientNetworkCountry = null;
		private String clientBrowserName = null;
		/// <summary>
		/// The constructor sets -1 before the tagged loop to mark the state as absent, but an early
		/// return leaves it at 0.
		/// </summary>
		private int authSessionState;

		/// <summary>
		/// Members take the values 0 to 8 in declaration order; the state is kept as a plain int
		/// and is not converted to this enum here.
		/// </summary>
		public enum AuthSessionState
        {
			kSessionStateNone,
			kSessionStatePending,
			kSessionStateExpired,
			kSessionStateAuthenticated,
			kSessionStateDenied,
			kSessionStateSuspended,
			kSessionStateCanceled,
			kSessionStateFetched,
			kSessionStateInvalid
		};

		/// <summary>
		/// Each getter is recomputed on every read, and the empty setters discard any assigned
		/// value.
		/// </summary>
		public String serviceString
		{
			get { return getServiceDescription(); }
			set { }
		}

        public string lastUseString
		{
			// With lastUseTime 0 this yields "Last Use: 01.01.70 00:00:00".
			get { return "Last Use: " + getLastUseTime(); }
			set { }
		}

		public string usedFromString
		{
			// When the country is null, string concatenation gives just "Used from: ".
			get { return "Used from: " + clientNetworkCountry; }
			set { }
		}

		public string usedWithString
		{
			get { return "Browser: " + clientBrowserName; }
			set { }
		}

		public string statusString
		{
			get { return "Status: " + getAuthStateDescription(); }
			set { }
		}


		/// <summary>
		/// Copies every field except asnSequenceVersion from the given session; a null argument
		/// throws NullReferenceException.
		/// </summary>
		public void setPropertyValue(ElleBexIDSession session)
        {
			this.serviceID = session.serviceID;
			this.sessionID = session.sessionID;
			this.elleBexID = session.elleBexID;
			this.clientNetworkAddress = session.clientNetworkAddress;
			this.clientNetworkCountry = session.clientNetworkCountry;
			this.clientBrowserName = session.clientBrowserName;
			this.lastUseTime = session.lastUseTime;
			this.authSessionState = session.authSessionState;
		}


		/// <summary>
		/// A wrong component type makes the constructor log and return rather than throw, so later
		/// fields keep their defaults (null or 0).
		/// </summary>
		public ElleBexIDSession(ASNSequenceOrSet asnSequence)
		{
            if (asnSequence == null)
            {
				Log.write("Portal Session Error : asnSequence is not an ASNSequenceOrSet");
				return;
			}
			// Index of the next fixed component; it is 5 after the last-use time is read, and the
			// tagged loop starts there.
			int currentObject = 0;

			/* Get version number */
			ASNObject asnObject = asnSequence.getComponentAt(currentObject++);
			if(asnObject is ASNInteger) {
				asnSequenceVersion = ((ASNInteger) (asnObject)).getValue().intValue();
			}
			else {
				Log.write("Portal Session Error : The parameter versionNumber is not an ASNInteger");
				return;
			}

			// Equal or older versions pass; for example 0x010001 is greater than 0x010000 and is
			// rejected.
			if((asnSequenceVersion) > kASNSequenceVersion1_0) {
				Log.write("Portal Session Error : The version of this user info sequence is too new: "
						+ asnSequenceVersion + " > " + kASNSequenceVersion1_0);
				return;
            }

			/* Get ElleBexID merchant service ID */
			asnObject = asnSequence.getComponentAt(currentObject++);
			if(asnObject is ASNInteger) {
				serviceID = ((ASNInteger) (asnObject)).getValue().intValue();
			}
			else {
				Log.write("Portal Session Error : The parameter serviceID is not an ASNInteger");
				return;
			}

			/* Get ElleBexID SessionID */
			asnObject = asnSequence.getComponentAt(currentObject++);
            if (asnObject is ASNUTF8String)
            {
				sessionID = ((ASNUTF8String) (asnObject)).toString();
			}
			else {
				Log.write("Portal Session Error : The parameter sessionID is not an ASNUTF8String");
				return;
			}

			/* Get ElleBexID User ID */
			asnObject = asnSequence.getComponentAt(currentObject++);
			if(asnObject is ASNUTF8String) {
				elleBexID = ((ASNUTF8String) (asnObject)).toString();
			}
			else {
				Log.write("Portal Session Error : The parameter elleBexID is not an ASNUTF8String");
				return;
			}

			/* Get ElleBexID Last Use Time (Milliseconds since 1.1.1970) */
			asnObject = asnSequence.getComponentAt(currentObject++);
			if(asnObject is ASNInteger) {
				// Read as a long because a millisecond timestamp exceeds the int range.
				lastUseTime = ((ASNInteger) (asnObject)).getValue().longValue();
			}
			else {
				Log.write("Portal Session Error : The parameter lastUsetime is not an ASNInteger");
				return;
			}

			/* Invalid value means optional object was not sent */
			authSessionState = -1;

			/* Parse Tagged Objects */
            for (int i = currentObject; i < asnSequence.size(); i++)
            {
				// A component that is not tagged is logged and skipped without stopping the loop,
				// and a repeated tag overwrites the earlier value.
				asnObject = asnSequence.getComponentAt(i);
				if(asnObject is ASNTaggedObject) {

					/* Cast to TaggedObject */
					ASNTaggedObject asnTaggedObject = (ASNTaggedObject) asnObject;
                    // Only FormatException is caught; it is logged and the loop continues with the
                    // next component.
                    try
                    {
						/* Get Tag */
						int tag = asnTaggedObject.getOuterTag();
                        switch (tag)
                        {
							case 1: {
         
								/* Get contents */
								ASNUTF8String address =
										(ASNUTF8String) asnTaggedObject.getImplicitUnderlyingObject(ASNUTF8String.kASNAnnotation);

								/* Remember */
								clientNetworkAddress = address.toString();
								break;
							}
							case 2: {

								/* Get contents */
								ASNUTF8String country =
										(ASNUTF8String) asnTaggedObject.getImplicitUnderlyingObject(ASNUTF8String.kASNAnnotation);

								/* Remember */
								clientNetworkCountry = country.toString();
								break;
							}
							// The state integer is stored as sent, with no check against the
							// AuthSessionState range.
							case 3: {

								/* Get contents */
								ASNInteger state = (ASNInteger) asnTaggedObject.getImplicitUnderlyingObject(ASNInteger.kASNAnnotation);

								/* Remember */
								authSessionState = state.getValue().intValue();
								break;
							}
                            case 4:
                                {

									/* Get contents */
									ASNUTF8String name = (ASNUTF8String)asnTaggedObject.getImplicitUnderlyingObject(ASNUTF8String.kASNAnnotation);

									/* Remember */
									clientBrowserName = name.toString();
									break;


								}
							// An unknown tag is logged and ignored, so parsing of the remaining
							// components continues.
							default: {
								Log.write("ElleBexID Session : Object with unknown tag found.");
								break;
							}
						}
					} catch (FormatException) {
						Log.write("PersonalUserData : ParseException");
					}
				}
				else {
					Log.write("PersonalUserData : Parameter is not an ASNTaggedObject");
				}
			}
        }


		/// <summary>
		/// The fixed components must be added in the same order the constructor reads them, because
		/// that order is what tells them apart.
		/// </summary>
		public ASNSequenceOrSet getASNSequence() {
			ASNSequenceOrSet asnSequence = new ASNSequenceOrSet(true);

			asnSequence.addComponent(
					new ASNInteger(GalroTo.Utilities.Mathematics.BigInteger.valueOf(kASNSequenceVersion1_0)));

			asnSequence.addComponent(
					new ASNInteger(GalroTo.Utilities.Mathematics.BigInteger.valueOf(serviceID)));

			asnSequence.addComponent(new ASNUTF8String(sessionID));

			asnSequence.addComponent(new ASNUTF8String(elleBexID));

			asnSequence.addComponent(
					new ASNInteger(GalroTo.Utilities.Mathematics.BigInteger.valueOf(lastUseTime)));

            // Tagged fields are written as address, country, state, browser, but the reader
            // accepts them in any order because it dispatches on the tag.
            if (clientNetworkAddress != null)
            {
				asnSequence.addComponent(new ASNTaggedObject(new ASNUTF8String(clientNetworkAddress),
						kASNTagClientNetworkAddress, true));
			}
            if (clientNetworkCountry != null)
            {
				asnSequence.addComponent(new ASNTaggedObject(new ASNUTF8String(clientNetworkCountry),
						kASNTagClientNetworkCountry, true));
			}
			// Leaves out the -1 marker, so an absent state is not sent back as tag 3.
			if(authSessionState >= 0)
            {
				asnSequence.addComponent(new ASNTaggedObject(
					new ASNInteger(GalroTo.Utilities.Mathematics.BigInteger.valueOf(authSessionState)),
						kASNTagAuthSessionState, true));
			}
            if (clientBrowserName != null)
            {
				asnSequence.addComponent(new ASNTaggedObject(new ASNUTF8String(clientBrowserName),
								kASNTagClientBrowserName, true));
			}

			return asnSequence;
		}

		/* Return the target service ID who issued this session. */
		public int getServiceID() {
			return serviceID;
		}

		/* Return the session ID. */
		public String getSessionID() {
			return sessionID;
		}

		/* Return the user ID.
		 */
		public String getElleBexID() {
			return elleBexID;
		}

		/* Return the last use time of the session. */
		public String getLastUseTime() {
			// The epoch DateTime has unspecified kind and no time-zone conversion is applied; for
			// example, 86,400,000 ms gives "02.01.70 00:00:00".
			DateTime d1 = new DateTime(1970,1,1);
			TimeSpan ts = TimeSpan.FromMilliseconds(lastUseTime);
			var date = d1 + ts;
			return date.ToString("dd.MM.yy HH:mm:ss");
			
		}

		/* Return the network address. May return null if no network address is provided
		 * by the requesting portal application.
		 */
		public String getClientNetworkAddress() {
			return clientNetworkAddress;
		}

		/* Return the network country. May return null if no network country is provided
		 * by the requesting portal application.
		 */
		public String getClientNetworkCountry() {
			return clientNetworkCountry;
		}

		public String getClientBrowserName()
        {
			return clientBrowserName;
        }

		/* Return the SessionState ID. May return -1 if state was not provided
		 * by the requesting portal application.
		 */
		public int getAuthSessionState() {
			return authSessionState;
		}

		/* Return the logo image. Currently not used.
		 */
		public int getLogoImage(){
            // Returns 0 whatever the session holds.
            return 0;
		}

		public String getServiceDescription() {
            
			return ElleBexerAppProperties.serviceDescriptionForServiceId(serviceID);
		}

		public String getAuthStateDescription() {
			
            // Passes -1 straight to the lookup when no state was received.
            return ElleBexerAppProperties.authStateDescriptionForStateId(authSessionState);
        }

	}
}
