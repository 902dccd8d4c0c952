/*
 * Decodes a failed-authentication result that adds a required integer, the remaining attempts,
 * after the base result-code fields. getRequiredParameters reads it from the index the base
 * returns and hands back that index plus one.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.ChallengeResponse
{
    public class FailedAuthenticationResultMsg : ResultCodeMsg
    {
        public static int kRemainingAttemptsNil = -1;
        private int remainingAttempts;

        public FailedAuthenticationResultMsg(int theTypeID, int theVersion) : base(theTypeID, theVersion)
        {
        }

        public override int getRequiredParameters(ASNSequenceOrSet msgBody)
        {
            int index = base.getRequiredParameters(msgBody);
            ASNObject obj = msgBody.getComponentAt(index++);
            if (obj is ASNInteger)
            {
                remainingAttempts = ((ASNInteger) obj).getValue().intValue();
            }
            else
            {
                // A non-integer component is only logged. remainingAttempts then stays at the int
                // default 0, not at kRemainingAttemptsNil (-1), and the index still advances.
                Log.write(
                    "FailedAuthenticationResultMsg : getRequiredParameters: The parameter remainingAttempts is not an ASNInteger");
            }

            return index;
        }

        public int getRemainingAttempts()
        {
            return remainingAttempts;
        }
    }
}
