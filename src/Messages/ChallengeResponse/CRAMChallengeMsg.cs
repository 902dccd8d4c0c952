/*
 * Encodes and decodes a challenge message made of a required octet-string challenge and an
 * optional task id. The byte[] constructor builds an outgoing message of type 1, version 1. The
 * (type, version) constructor is for decoding, where getRequiredParameters reads the challenge
 * right after the base class's required fields and handleOptionalParameter picks up tag 119.
 * addRequiredParameters writes the challenge in that same slot, so encoding and decoding line up.
 */
using System;
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.ChallengeResponse
{
    public class CRAMChallengeMsg : ElleBexIDMsg
    {
        private byte[] challenge;
        private byte[] crTaskId;

        public CRAMChallengeMsg(byte[] theChallenge) : base(1, 1)
        {
            challenge = theChallenge;
        }

        public CRAMChallengeMsg(int theTypeID, int theVersion) : base(theTypeID, theVersion)
        {
        }

        public override int getRequiredParameters(ASNSequenceOrSet msgBody)
        {
            // The base returns the index of the first component after its own required fields. The
            // challenge is read from that slot, and the returned index points one past it.
            int index = base.getRequiredParameters(msgBody);
            ASNObject obj = msgBody.getComponentAt(index++);
            if (obj is ASNOctetString)
            {
                try
                {
                    // A non-octet-string component or an IOException is only logged. The challenge
                    // then stays null on the decoding path, and the index still advances by one.
                    challenge = ((ASNOctetString) obj).getValueDer();
                }
                catch (System.IO.IOException)
                {
                    Log.write("CRAMChallengeMsg : getRequiredParameters: IOException");
                }
            }
            else
            {
                Log.write(
                    "CRAMChallengeMsg : getRequiredParameters: The parameter challenge is not an ASNOctetString");
            }

            return index;
        }

        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);
            msgBody.addComponent(new ASNOctetString(challenge));
        }

        public override void handleOptionalParameter(ASNTaggedObject taggedParameter)
        {
            int outerTag = taggedParameter.getOuterTag();

            // Tag 119 is the same tag CRAMResponseMsg uses when it writes its task id.
            if (outerTag == 119)
            {
                try
                {
                    // Implicit tag 4 is the universal ASN.1 OCTET STRING tag. This reads getValue,
                    // whereas the challenge uses getValueDer. On a FormatException the task id
                    // keeps its prior value, which is null after the decoding constructor.
                    var obj = (ASNOctetString)taggedParameter.getImplicitUnderlyingObject(4);
                    crTaskId = obj.getValue();
                }
                catch (System.FormatException)
                {
                    Log.write("CRAMChallengeMsg : handleOptionalParameter crTaskId");
                }
            }
            else
            {
                base.handleOptionalParameter(taggedParameter);
            }
        }


        public byte[] getChallenge()
        {
            return challenge;
        }

        public byte[] getCrTaskId()
        {
            return crTaskId;
        }
    }
}
