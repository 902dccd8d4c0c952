using System;
using System.Security.Cryptography;

namespace GalroTo.Utilities.Mathematics
{
    /// <summary>
    /// A Random whose numbers come from the system's cryptographic random number generator.
    /// </summary>
    public class SRandom : Random
    {
        private readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();

        public override void NextBytes(byte[] buffer)
        {
            rng.GetBytes(buffer);
        }
    }
}
