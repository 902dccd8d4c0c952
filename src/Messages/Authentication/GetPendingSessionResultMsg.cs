/*
 * Turns the reply to a pending-session request into fields that a client reads through getters.
 * getRequiredParameters reads eight components in a fixed order from the message body, starting
 * where the base class stops. handleOptionalParameter handles tagged extras: the display flag, a
 * session message and a list of meta-info pairs. Any tag it does not know goes to the base class.
 * A type mismatch or a parse exception is logged, not thrown, so a field that was not filled keeps
 * its default: null, zero, or true for the icon flag.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using System;
using System.Collections.Generic;
using System.IO;


namespace BrariTro.Messages.Authentication
{
    /// <summary>
    /// This tag is for the answer on a "get pending session"-request-message. The client receives all
    /// information for a session, that has a pending request for his ID.
    /// </summary>
    public class GetPendingSessionResultMsg : ResultCodeMsg
    {
        private long sessionId;
        private byte[] passIconPngData;
        /// <summary>
        /// Starts as true, so the icons count as shown unless a SHOW_ACCESS_ICONS parameter arrives
        /// with false.
        /// </summary>
        private bool showAccessPassIcons = true;
        private byte[] otherIcon1PngData;
        private byte[] otherIcon2PngData;
        private byte[] otherIcon3PngData;
        private string serverName;
        private string serverAddress;
        private int serverTrust;
        private string transactionMsg;
        /// <summary>
        /// Each entry is a two-element string array taken from one pair in the reply. The list
        /// stays null if no meta-info parameter arrives.
        /// </summary>
        private LinkedList<string[]> transactionMetaInfo;

        public GetPendingSessionResultMsg(int theTypeID, int theVersion) : base(theTypeID, theVersion)
        {
        }

        /// <summary>
        /// Chooses a branch by the outer tag of one optional parameter. Any exception, including a
        /// failed cast when the inner type is unexpected, is caught and only logged. In that case
        /// the field keeps its earlier value, or for meta info a partly filled list remains.
        /// </summary>
        public override void handleOptionalParameter(ASNTaggedObject taggedParameter)
        {
            try
            {
                int tag = taggedParameter.getOuterTag();
                switch (tag)
                {
                    case (int)ElleBexIDMsgTags.ELLEBEX_ID_TAG_SHOW_ACCESS_ICONS:
                        // If the content is not a boolean, the cast throws and control goes to the
                        // catch below, so showAccessPassIcons stays unchanged.
                        ASNBoolean showIcons = (ASNBoolean)taggedParameter.getImplicitUnderlyingObject(1);
                        showAccessPassIcons = showIcons.getValue();
                        break;

                    case (int)ElleBexIDMsgTags.ELLEBEX_ID_TAG_SESSION_MESSAGE:
                        ASNUTF8String msg = (ASNUTF8String)taggedParameter.getImplicitUnderlyingObject((int)ASNTaggedObjectType.PRIMITIVE_UTF8_STRING);
                        this.transactionMsg = msg.toString();
                        break;

                    case (int)ElleBexIDMsgTags.ELLEBEX_ID_TAG_TRANSACTION_META_INFO:
                        ASNSequenceOrSet metaInfoSet = (ASNSequenceOrSet)taggedParameter.getImplicitUnderlyingObject((int)ASNTaggedObjectType.SEQUENCE);
                        // A fresh list replaces any earlier one, so if the meta-info tag appears
                        // twice, only the last set is kept.
                        transactionMetaInfo = new LinkedList<string[]>();
                        for (int i = 0; i < metaInfoSet.size(); i++)
                        {
                            ASNSequenceOrSet pair = (ASNSequenceOrSet)metaInfoSet.getComponentAt(i);
                            // Only two-element pairs are kept; any other size is logged and
                            // skipped. For example, a set of three pairs where one pair has three
                            // elements gives a list of two entries.
                            if (pair.size() == 2)
                            {
                                // If either element is not a UTF-8 string, the cast throws and
                                // ends the loop, leaving the entries added so far.
                                this.transactionMetaInfo.AddLast(new string[] { ((ASNUTF8String)pair.getComponentAt(0)).toString(), ((ASNUTF8String)pair.getComponentAt(1)).toString() });
                            }
                            else
                            {
                                Log.write("GetPendingSessionResultMsg : transactionMetaInfo element " + i + " has a size of " + pair.size() + " but should have a size of 2: " + pair.ToString());
                            }
                        }
                        break;

                    default:
                        base.handleOptionalParameter(taggedParameter);
                        break;
                }
            }
            catch (Exception exc)
            {
                Log.write("GetPendingSessionResultMsg : handleOptionalParameter: ParseException");
            }
        }

        /// <summary>
        /// Calls the base first and continues from the index the base returns. From there it reads
        /// session ID, pass icon, three other icons, server name, server address and server trust,
        /// in that order. A component of the wrong type is logged and its field stays unchanged,
        /// but the index still moves on, so the fields after it stay aligned. Example: if the base
        /// returns 1, the method returns 9.
        /// </summary>
        public override int getRequiredParameters(ASNSequenceOrSet msgBody)
        {
            int currentParameter = base.getRequiredParameters(msgBody);
            try
            {
                ASNObject nextParameter;
                // sessionID
                nextParameter = msgBody.getComponentAt(currentParameter++);
                if (nextParameter is ASNInteger)
                {
                    sessionId = ((ASNInteger)nextParameter).getValue().longValue();
                }
                else
                {
                    Log.write("GetPendingSessionResultMsg : getRequiredParameters: The parameter sessionID is not an ASNInteger");
                }

                // passIconPngData
                nextParameter = msgBody.getComponentAt(currentParameter++);
                if (nextParameter is ASNOctetString)
                {
                    passIconPngData = ((ASNOctetString)nextParameter).getValueDer();
                }
                else
                {
                    Log.write("GetPendingSessionResultMsg : getRequiredParameters: The parameter passIconPNGData is not an ASNOctetString");
                }

                // otherIcon1PngData
                nextParameter = msgBody.getComponentAt(currentParameter++);
                if (nextParameter is ASNOctetString)
                {
                    otherIcon1PngData = ((ASNOctetString)nextParameter).getValueDer();
                }
                else
                {
                    Log.write("GetPendingSessionResultMsg : getRequiredParameters: The parameter otherIcon1PngData is not an ASNOctetString");
                }

                // otherIcon2PngData
                nextParameter = msgBody.getComponentAt(currentParameter++);
                if (nextParameter is ASNOctetString)
                {
                    otherIcon2PngData = ((ASNOctetString)nextParameter).getValueDer();
                }
                else
                {
                    Log.write("GetPendingSessionResultMsg : getRequiredParameters: The parameter otherIcon2PngData is not an ASNOctetString");
                }

                // otherIcon3PngData
                nextParameter = msgBody.getComponentAt(currentParameter++);
                if (nextParameter is ASNOctetString)
                {
                    otherIcon3PngData = ((ASNOctetString)nextParameter).getValueDer();
                }
                else
                {
                    Log.write("GetPendingSessionResultMsg : getRequiredParameters: The parameter otherIcon3PngData is not an ASNOctetString");
                }

                // serverName
                nextParameter = msgBody.getComponentAt(currentParameter++);
                if (nextParameter is ASNUTF8String)
                {
                    serverName = ((ASNUTF8String)nextParameter).toString();
                }
                else
                {
                    Log.write("GetPendingSessionResultMsg : getRequiredParameters: The parameter serverName is not an ASNUTF8String");
                }

                // serverAddress
                nextParameter = msgBody.getComponentAt(currentParameter++);
                if (nextParameter is ASNUTF8String)
                {
                    serverAddress = ((ASNUTF8String)nextParameter).toString();
                }
                else
                {
                    Log.write("GetPendingSessionResultMsg : getRequiredParameters: The parameter serverAddress is not an ASNUTF8String");
                }

                // serverTrust
                nextParameter = msgBody.getComponentAt(currentParameter++);
                if (nextParameter is ASNEnumerated)
                {
                    // The enumerated value is stored as a plain int; its meaning is not
                    // interpreted in this class.
                    serverTrust = ((ASNEnumerated)nextParameter).getValue().intValue();
                }
                else
                {
                    Log.write("GetPendingSessionResultMsg : getRequiredParameters: The parameter serverTrust is not an ASNEnumerated");
                }
            }
            catch (IOException exc)
            {
                // Only an IOException is handled here; any other exception leaves this method and
                // reaches the caller.
                Log.write("GetPendingSessionResultMsg : getRequiredParameters: IOException");
            }
            // The index is also returned after an IOException and then shows how far reading got
            // before the failure.
            return currentParameter;
        }

        public string getTransactionMsg()
        {
            return transactionMsg;
        }

        public void setTransactionMsg(string transactionMsg)
        {
            this.transactionMsg = transactionMsg;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller's changes affect this message.
        /// The result is null when no meta info arrived.
        /// </summary>
        public LinkedList<string[]> getTransactionMetaInfo()
        {
            return transactionMetaInfo;
        }

        public void setTransactionMetaInfo(LinkedList<string[]> transactionMetaInfo)
        {
            this.transactionMetaInfo = transactionMetaInfo;
        }

        public long getSessionID()
        {
            return sessionId;
        }

        public byte[] getPassIconPngData()
        {
            return passIconPngData;
        }

        public bool isShowAccessPassIcons()
        {
            return showAccessPassIcons;
        }

        public byte[] getOtherIcon1PngData()
        {
            return otherIcon1PngData;
        }

        public byte[] getOtherIcon2PngData()
        {
            return otherIcon2PngData;
        }

        public byte[] getOtherIcon3PngData()
        {
            return otherIcon3PngData;
        }

        public string getServerName()
        {
            return serverName;
        }

        public string getServerAddress()
        {
            return serverAddress;
        }

        public int getServerTrust()
        {
            return serverTrust;
        }

    }

}
