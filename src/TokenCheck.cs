/*
 * Checks a device token file against an embedded ECDSA public key and returns the device id it
 * carries. The file holds a big-endian 4-byte length, that many data bytes, a second 4-byte length
 * with a block of that size, then the signature. A bad layout or failed check throws InvalidToken,
 * and file errors reach the caller.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Utilities.Encoders;

public class InvalidToken : Exception
{}

public class TokenCheck
{
    public static String validateDevice(String tokenFileLocation)
    {
        string publicKeyHex = @"3040301006072a8648ce3d020106052b81040002032c000401bd9c784073d18a0d78828a49973a29d953e44f46004816abc3d614d23fc73dcb0c02082c7b2f92de40";
        
        int validBytes;
        byte[] pubkeybytes = Utility.HexEncoding.GetBytes (publicKeyHex, out validBytes);
        AsymmetricKeyParameter key = PublicKeyFactory.CreateKey(pubkeybytes);
        ISigner sig = SignerUtilities.GetSigner ("ECDSA");
        sig.Init (false, key);
        byte[] tokenBytesArr = File.ReadAllBytes (tokenFileLocation);
		using (MemoryStream ms = new MemoryStream (tokenBytesArr)) {
			using (BinaryReader b = new BinaryReader (ms)) {
				int offset = 0;
				byte[] dataLenBytes = b.ReadBytes (4);
				if (dataLenBytes.Length < 4) throw new InvalidToken ();
				// Reversing on little-endian hosts lets BitConverter read the big-endian field, so
				// bytes 00 00 00 10 give 16.
				if (BitConverter.IsLittleEndian) Array.Reverse (dataLenBytes);
				int dataLen = BitConverter.ToInt32 (dataLenBytes, 0);
				offset += 4;
				// Also leaves room for the second 4-byte length field.
				if (dataLen < 0 || dataLen > tokenBytesArr.Length - offset - 4) throw new InvalidToken ();
				// Read Data bytes
				byte[] dataBytes = b.ReadBytes (dataLen);
				offset += dataLen;
				byte[] signLenBytes = b.ReadBytes (4);
				if (signLenBytes.Length < 4) throw new InvalidToken ();
				if (BitConverter.IsLittleEndian) Array.Reverse (signLenBytes);
				int signLen = BitConverter.ToInt32 (signLenBytes, 0);
				offset += 4;
				if (signLen < 0 || signLen > tokenBytesArr.Length - offset) throw new InvalidToken ();
				//Skip the block of the length just read
				b.ReadBytes (signLen);
				offset += signLen;
				// Everything after the skipped block is the signature. For example, a 120-byte
				// file with dataLen 16 and signLen 30 gives offset 54, leaving 66 signature bytes.
				int signBytesLen = tokenBytesArr.Length - offset;
				// Read remaining bytes as ASN.1 signature
				byte[] signBytes = b.ReadBytes (signBytesLen);
				// Signs every byte before the signature, including the skipped block.
				sig.BlockUpdate (tokenBytesArr, 0, offset);
				if (sig.VerifySignature (signBytes)) {
					Debug.Log ("signature verification succeeded.");
					var decoder = new ASCIIEncoding ();
					// The data bytes are decoded as ASCII into the device id.
					return decoder.GetString (dataBytes);
				} else {
					Debug.Log ("signature verification failed.");
					throw new InvalidToken ();
				}
			}
		}
    }
}
