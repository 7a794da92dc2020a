/*
 * Declares byte-array encryption and decryption, the type a Bluetooth Connection carries.
 */
namespace Dallenor.Bluetooth
{
    public interface IEncryption
    {
        byte[] Encrypt(byte[] plainData);
        byte[] Decrypt(byte[] encryptedData);
    }
}
