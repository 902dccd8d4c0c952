/*
 * Builds and reads a challenge response made of a required octet string holding the signed
 * challenge and an optional task id. The (crTaskId, signedChallenge) constructor creates an
 * outgoing message of type 2, version 1. The (type, version) constructor serves decoding through
 * getRequiredParameters. Encoding appends the signed challenge after the base required fields,
 * then adds the task id as a tagged parameter 119 when it is present.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.ChallengeResponse
{
    public class CRAMResponseMsg : ElleBexIDMsg
    {
        private byte[] signedChallenge;
        private byte[] crTaskId;

        public CRAMResponseMsg(byte[] crTaskId, byte[] theSignedChallenge) : base(2, 1)
        {
            this.crTaskId = crTaskId;
            signedChallenge = theSignedChallenge;
        }

        public CRAMResponseMsg(int theTypeID, int theVersion) : base(theTypeID, theVersion)
        {
        }

        public override int getRequiredParameters(ASNSequenceOrSet msgBody)
        {
            int index = base.getRequiredParameters(msgBody);
            ASNObject obj = msgBody.getComponentAt(index++);
            if (obj is ASNOctetString)
            {
                try
                {
                    // A decode failure or a component of the wrong type is only logged.
                    // signedChallenge then stays null, and the index still moves past the slot.
                    signedChallenge = ((ASNOctetString)obj).getValueDer();
                }
                catch (System.IO.IOException)
                {
                    Log.write("CRAMResponseMsg : getRequiredParameters: IOException");
                }
            }
            else
            {
                Log.write(
                    "CRAMResponseMsg : getRequiredParameters: The parameter signedChallenge is not an ASNOctetString");
            }

            return index;
        }

        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);
            msgBody.addComponent(new ASNOctetString(signedChallenge));
        }

        public override void addOptionalParameters(ASNSequenceOrSet msgBody)
        {
            base.addOptionalParameters(msgBody);
            // A null task id leaves out the tagged parameter entirely rather than sending an empty
            // octet string.
            if (crTaskId != null)
            {
                ASNOctetString octetString = new ASNOctetString(crTaskId);
                msgBody.addComponent(new ASNTaggedObject(octetString, 119, true));
            }
        }
    }
}
