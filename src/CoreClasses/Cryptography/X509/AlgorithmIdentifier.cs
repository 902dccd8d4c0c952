/*
 * Wraps one SEQUENCE, either decoded or built from an identifier and optional parameters, and
 * delegates encoding and printing to it, so the wrapped sequence is exactly what gets written.
 */
using System.IO;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.CoreClasses.Cryptography.X509
{
    /// <summary>
    /// AlgorithmIdentifier ::= SEQUENCE { algorithm OBJECT IDENTIFIER, parameters ANY OPTIONAL }
    /// </summary>
    public class AlgorithmIdentifier : ASNObject, ASNConstructedType
    {
        private readonly ASNSequenceOrSet sequence;

        public AlgorithmIdentifier(ASNSequenceOrSet sequence)
        {
            this.sequence = sequence;
        }

        public AlgorithmIdentifier(ASNObjectIdentifier algorithm, ASNObject parameters)
        {
            sequence = new ASNSequenceOrSet(ASNSequenceOrSet.SEQUENCE);
            sequence.addComponent(algorithm);
            // A null argument leaves the parameters absent, so the sequence has one component; for
            // an explicit ASN.1 NULL, pass an ASNNull.
            if (parameters != null)
            {
                sequence.addComponent(parameters);
            }
        }

        public ASNObjectIdentifier getAlgorithmIdentifier()
        {
            // Throws InvalidCastException if a decoded sequence does not start with an object
            // identifier.
            return (ASNObjectIdentifier)sequence.getComponentAt(0);
        }

        /// <summary>
        /// Null when the parameters are absent.
        /// </summary>
        public ASNObject getParameters()
        {
            return sequence.getComponentAt(1);
        }

        public int size()
        {
            // 1 without parameters, 2 with them; a decoded sequence may hold more.
            return sequence.size();
        }

        public override void getEncoded(Stream derStream)
        {
            sequence.getEncoded(derStream);
        }

        public override string toString(string indent, bool indentFirstLine)
        {
            return sequence.toString(indent, indentFirstLine);
        }
    }
}
