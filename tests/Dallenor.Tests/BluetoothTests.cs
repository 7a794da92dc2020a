/*
 * Checks BLEAuthentication's parts. Two generated EC key pairs exchange 64-byte public key
 * packages and reach one shared key, and that key encrypts and decrypts a message longer than a
 * block. Frame splitting cuts data into pieces of 118 bytes, in order.
 */
using System.Linq;
using System.Text;
using Dallenor.Bluetooth;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

namespace Dallenor.Tests
{
    public class BluetoothTests
    {
        [Fact]
        public void TwoKeyPairsReachOneSharedKeyAndDecryptEachOther()
        {
            var auth = new BLEAuthentication();
            var app = auth.GenerateKeyPair();
            var fixture = auth.GenerateKeyPair();
            var appPublic = auth.GeneratePublicKeyDataPackage((ECPublicKeyParameters)app.Public);
            var fixturePublic = auth.GeneratePublicKeyDataPackage((ECPublicKeyParameters)fixture.Public);
            Assert.Equal(64, appPublic.Length);

            // Each side uses its own pair together with the other side's package, and both must
            // arrive at equal keys.
            var key = auth.GenerateSharedKey(app, fixturePublic);
            Assert.Equal(key, auth.GenerateSharedKey(fixture, appPublic));

            var plain = Encoding.UTF8.GetBytes("123456, then a name longer than a block");
            var encrypted = auth.Encrypt(key, plain);
            Assert.NotEqual(plain, encrypted);
            Assert.Equal(plain, auth.Decrypt(key, encrypted));
        }

        [Fact]
        public void FramesSplitAt118AndKeepOrder()
        {
            var data = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            var frames = new BLEAuthentication().GenerateFrames(data, 118);
            // 300 bytes give two full frames of 118 and a last frame of 64; joined again, they
            // give the data back unchanged.
            Assert.Equal(new[] { 118, 118, 64 }, frames.Select(f => f.Length));
            Assert.Equal(data, frames.SelectMany(f => f));
        }
    }
}
