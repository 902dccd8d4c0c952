using System.Text;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using Xunit;

namespace BrariTro.Tests
{
    public class CoreTests
    {
        [Fact]
        public void Sha256OfAbc()
        {
            SecSHA256 sha = new SecSHA256();
            sha.update(Encoding.ASCII.GetBytes("abc"));
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", System.BitConverter.ToString(sha.digest()).Replace("-", ""));
        }
    }
}
