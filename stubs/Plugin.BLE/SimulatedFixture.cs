// Stand-in for the fixtures in range of Plugin.BLE: each one plays a fixture's side of the SmartHub
// service (advertisement, P-256 key exchange, AES-CTR traffic, PIN unlock, settings, identify,
// factory reset, rename) with its own crypto, and prints what it received and applied.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.Extensions;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace Plugin.BLE
{
    internal class SimulatedFixture : IDevice, IService
    {
        static readonly Guid ServiceId = new Guid("7104db92-7686-466d-a0d1-127a092f410c");
        static readonly byte[] ManufacturerData = { 0xA0, 0x00, (byte)'s', (byte)'m', (byte)'h', (byte)'u', (byte)'b' };
        static readonly X9ECParameters P256 = ECNamedCurveTable.GetByName("P-256");
        const byte PasswordAccepted = 0x00, NewPasswordAccepted = 0x01, PasswordRefused = 0x80;

        readonly JObject file, entry;
        readonly List<ICharacteristic> characteristics;
        readonly bool oldFirmware;
        string pin;
        Dictionary<string, byte[]> values;
        // the link's state, forgotten on every connect and disconnect
        byte[] publicKeyFrames, sessionKey;
        bool unlocked;

        /// <summary>
        /// Reads the fixtures from the file named by PLUGIN_BLE_FIXTURES, by default fixtures.json
        /// next to this assembly.
        /// </summary>
        public static List<SimulatedFixture> Load()
        {
            var path = Environment.GetEnvironmentVariable("PLUGIN_BLE_FIXTURES")
                ?? Path.Combine(Path.GetDirectoryName(typeof(SimulatedFixture).Assembly.Location), "fixtures.json");
            var file = JObject.Parse(File.ReadAllText(path));
            return file["fixtures"].Select(f => new SimulatedFixture(file, (JObject)f)).ToList();
        }

        SimulatedFixture(JObject file, JObject entry)
        {
            this.file = file;
            this.entry = entry;
            Name = (string)entry["name"];
            Rssi = (int)entry["rssi"];
            pin = (string)entry["pin"];
            oldFirmware = (bool?)entry["oldFirmware"] == true;
            values = defaults();
            // Old firmware has a fixed name, so it lacks the writable name characteristic.
            characteristics = ((JObject)file["characteristics"]).Properties()
                .Where(p => !(oldFirmware && (string)p.Value == "device name"))
                .Select(p => (ICharacteristic)new Characteristic(this, p.Name, (string)p.Value)).ToList();
        }

        public string Name { get; private set; }
        public int Rssi { get; }

        /// <summary>
        /// New firmware advertises the SmartHub manufacturer data and its name; old firmware only
        /// its platform name (SmartHubNNNNN).
        /// </summary>
        public IList<AdvertisementRecord> AdvertisementRecords => oldFirmware ? new List<AdvertisementRecord>() : new List<AdvertisementRecord> {
            new AdvertisementRecord(AdvertisementRecordType.ManufacturerSpecificData, ManufacturerData),
            new AdvertisementRecord(AdvertisementRecordType.CompleteLocalName, Encoding.UTF8.GetBytes(Name))
        };

        public Task<IService> GetServiceAsync(Guid id) => Task.FromResult(id == ServiceId ? (IService)this : null);

        string IService.Name => "SmartHub";

        public Task<IList<ICharacteristic>> GetCharacteristicsAsync() => Task.FromResult<IList<ICharacteristic>>(characteristics);

        public void Connect()
        {
            Disconnect();
            print("connected");
        }

        public void Disconnect()
        {
            publicKeyFrames = new byte[0];
            sessionKey = null;
            unlocked = false;
        }

        internal bool Write(Characteristic c, byte[] data)
        {
            if (c.Name == "public key")
            {
                receivePublicKeyFrame(c, data);
                return true;
            }
            data = crypt(data);
            if (c.Name == "security")
            {
                checkPin(c, Encoding.UTF8.GetString(data));
                return true;
            }
            if (pin != null && !unlocked)
            {
                print("refused " + c.Name + "=" + data.ToText() + ": locked, no PIN given");
                return false;
            }
            switch (c.Name)
            {
                case "identify":
                    print("identify: flashing its light");
                    break;
                case "restore defaults":
                    values = defaults();
                    print("factory reset: settings back to defaults");
                    break;
                case "device name":
                    print("renamed to " + Encoding.UTF8.GetString(data));
                    Name = Encoding.UTF8.GetString(data);
                    break;
                default:
                    values[c.Name] = data;
                    print("applied " + c.Name + "=" + data.ToText());
                    break;
            }
            return true;
        }

        internal byte[] Read(Characteristic c)
        {
            if (pin != null && !unlocked)
            {
                throw new CharacteristicReadException(c.Name + " is locked");
            }
            values.TryGetValue(c.Name, out var value);
            return crypt(value ?? new byte[0]);
        }

        /// <summary>
        /// Collects the app's 64-byte public key X||Y, then answers with its own key by
        /// notification; the shared key is the X coordinate of d * (app's key).
        /// </summary>
        void receivePublicKeyFrame(Characteristic c, byte[] frame)
        {
            publicKeyFrames = Arrays.Concatenate(publicKeyFrames, frame);
            if (publicKeyFrames.Length < 64)
            {
                return;
            }
            var d = BigIntegers.CreateRandomInRange(BigInteger.One, P256.N.Subtract(BigInteger.One), new SecureRandom());
            var appKey = P256.Curve.DecodePoint(Arrays.Prepend(publicKeyFrames, 0x04));
            publicKeyFrames = new byte[0];
            sessionKey = appKey.Multiply(d).Normalize().AffineXCoord.GetEncoded();
            print("key exchange done, link encrypted");
            var ownKey = P256.G.Multiply(d).Normalize().GetEncoded(false);
            c.Notify(Arrays.CopyOfRange(ownKey, 1, ownKey.Length));
        }

        /// <summary>
        /// A fixture without a PIN takes the first one it is given.
        /// </summary>
        void checkPin(Characteristic c, string given)
        {
            byte answer;
            if (pin == null)
            {
                pin = given;
                answer = NewPasswordAccepted;
            }
            else
            {
                answer = given == pin ? PasswordAccepted : PasswordRefused;
            }
            unlocked = answer != PasswordRefused;
            print(unlocked ? "PIN accepted" : "PIN refused");
            c.Notify(crypt(new[] { answer }));
        }

        Dictionary<string, byte[]> defaults()
        {
            var result = new Dictionary<string, byte[]>();
            foreach (var p in ((JObject)file["defaults"]).Properties().Concat(((JObject)entry["values"]).Properties()))
            {
                var t = p.Value;
                result[p.Name] = t.Type == JTokenType.String ? Encoding.UTF8.GetBytes((string)t)
                    : t.Type == JTokenType.Array ? t.Select(b => (byte)b).ToArray() : new[] { (byte)t };
            }
            return result;
        }

        /// <summary>
        /// AES-CTR with the session key, the counter block starting at zero for every value; plain
        /// until the key exchange is done. Encrypting and decrypting are the same.
        /// </summary>
        byte[] crypt(byte[] data)
        {
            if (sessionKey == null)
            {
                return data;
            }
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                var encryptor = aes.CreateEncryptor(sessionKey, null);
                var counter = new byte[16];
                var keystream = new byte[16];
                var result = new byte[data.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    if (i % 16 == 0)
                    {
                        encryptor.TransformBlock(counter, 0, 16, keystream, 0);
                        for (int j = 15; j >= 0 && ++counter[j] == 0; j--) { }
                    }
                    result[i] = (byte)(data[i] ^ keystream[i % 16]);
                }
                return result;
            }
        }

        void print(string what) => Console.WriteLine("[fixture " + Name + "] " + what);
    }

    internal class Characteristic : ICharacteristic
    {
        readonly SimulatedFixture fixture;
        bool notifying;

        public Characteristic(SimulatedFixture fixture, string uuid, string name)
        {
            this.fixture = fixture;
            Uuid = uuid;
            Name = name;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
        public string Name { get; }
        public string Uuid { get; }
        public byte[] Value { get; private set; }

        /// <summary>
        /// Every characteristic can be read here, whereas the real plugin throws
        /// InvalidOperationException for a characteristic that does not support reading.
        /// </summary>
        public Task<byte[]> ReadAsync() => Task.Run(() => Value = fixture.Read(this));

        /// <summary>
        /// Writes are taken on every characteristic, whereas the real plugin throws
        /// InvalidOperationException for one that does not support writing and
        /// ArgumentNullException for null data.
        /// </summary>
        public Task<bool> WriteAsync(byte[] data) => Task.Run(() => fixture.Write(this, data));

        /// <summary>
        /// Every characteristic accepts this here, whereas the real plugin throws
        /// InvalidOperationException for one that supports neither notification nor indication.
        /// </summary>
        public Task StartUpdatesAsync()
        {
            notifying = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            notifying = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sent only while the app listens, after the write that caused it has been answered.
        /// </summary>
        internal void Notify(byte[] value)
        {
            if (notifying)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(20);
                    Value = value;
                    ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs { Characteristic = this });
                });
            }
        }
    }
}
