/*
 * Encrypts and decrypts room property strings with AES-CBC under a key every client derives from
 * the same fixed text. The output is the IV followed by the ciphertext, as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// ルームのカスタムプロパティに載せる文字列の暗号化/復号
/// (AES、毎回ランダムなIVを先頭に付けてBase64にする)
/// 空文字列は空のまま(ルーム作成時のプロパティの初期値)
/// </summary>
public static class Crypt {

    /// <summary>
    /// SHA-256 gives 32 bytes, so Aes uses a 256-bit key.
    /// </summary>
    private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("PhotonRoomProperty"));

    /// <summary>暗号化</summary>
    public static string EncryptString(string text) {
        if (string.IsNullOrEmpty(text)) {
            return text;
        }
        // Aes.Create defaults to CBC with PKCS7 padding. The padding brings a 5-byte text up to
        // one 16-byte block, so the output is 16 + 16 = 32 bytes, or 44 Base64 characters.
        using (var aes = Aes.Create()) {
            aes.Key = Key;
            // A fresh IV per call means the same text encrypts differently each time; the IV
            // travels in front of the ciphertext.
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] cipher = aes.EncryptCbc(plain, aes.IV);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
            return Convert.ToBase64String(result);
        }
    }

    /// <summary>復号 (EncryptStringの結果でなければ例外)</summary>
    public static string DecryptString(string text) {
        if (string.IsNullOrEmpty(text)) {
            return text;
        }
        // FromBase64String throws FormatException on text that is not Base64.
        byte[] data = Convert.FromBase64String(text);
        using (var aes = Aes.Create()) {
            aes.Key = Key;
            // AES's block size is 128 bits, so the IV takes the first 16 bytes.
            int ivLength = aes.BlockSize / 8;
            // At least one byte of ciphertext must follow the IV; padding or key mismatches are
            // left for DecryptCbc to report.
            if (data.Length <= ivLength) {
                throw new CryptographicException("encrypted text too short");
            }
            byte[] iv = new byte[ivLength];
            Buffer.BlockCopy(data, 0, iv, 0, ivLength);
            byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, ivLength, data.Length - ivLength), iv);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
