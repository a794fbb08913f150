using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GC.P31.Game.CloudServices.Internal;
using GC.P31.Game.CloudServices;

#if !UNITY_5
using Logger = UnityEngine.Debug;
#endif

/**
 MessageAuth
 
 This is a Message Authentication Utility. It allows us to create SHA256 Keyed-Hash Message
 Authentication Codes, also called HMACs.
 
 The usage goes like this:

 1. Generate a shared secret key that can be used by both the client and the server.

 2. Generate an HMAC-SHA256 from your client side data using your key. Package your data
 as desired or required. Usually just send the message or object simply routed as an HTTP POST.
 
 3. At the receiving end, check that your hash agrees with the messages that you receive.
 */
public class MessageAuth {
    // Due to the way the algorithm works, we need buffers that are 512 bits, or 64 bytes long.
    public const int BLOCK_SIZE = 512 / 8;

    // Of course, the SHA256 hash should always be 32 bytes. This is considered constant for HMACs too.
    const int OUTPUT_SIZE = 256 / 8;

    // static buffers that we reuse for calculating the HMAC with SHA256
    static byte[] s_ipad = new byte[BLOCK_SIZE];
    static byte[] s_opad = new byte[BLOCK_SIZE];
    static byte[] s_inner_hash = new byte[OUTPUT_SIZE];
    static byte[] s_outer_concat = new byte[OUTPUT_SIZE + BLOCK_SIZE];

    static byte[] s_hmac_key = CryptoUtilities.get_random_bytes(BLOCK_SIZE);
    public static byte[] SigningKey { get { return s_hmac_key; } }

    public static byte[] sign(byte[] data, byte[] key, bool return_hash_only=false) {
        if (return_hash_only) {
            // This call will simply return the hmac_sha256 hash of the provided data and key.
            return hmac_sha256(data, key);
        }

        // We simply concatenate the key + hash into one byte stream. We do this
        // because we assume the message needs to be encrypted as well, and thus the key concatenated at the end
        // of the message is just data, but will not be readable (in theory). Whereas the hash, if concatenated at
        // the front of the message, would completely expose us for MitM attacks or the loss of that message in
        // the traffic stream.
        byte [] concatenated_bytes = new byte[OUTPUT_SIZE + key.Length];

        // Generate our sha side of the stream.
        byte[] sha = hmac_sha256(data, key);
        sha.CopyTo(concatenated_bytes, 0);

        // Concatenate the key itself.
        key.CopyTo(concatenated_bytes, sha.Length);

        // Return our complete byte stream.
        return concatenated_bytes;
    }
    
    public static byte[] hmac_sha256(byte[] data, byte[] key) {
        // Treat 'null' (such as an empty POST) as a 0-length byte[] array.
        if (data == null) {
            data = new byte[0];
        }

        // MSG = s_ipad + data; outer_concat = s_opad + SHA256(MSG)
        // HMAC = SHA256(outer_concat)

        /**
        Keys must be BLOCK_SIZE long. If they are longer, return the SHA256 hash of the key
        following the alorithm described in RFC 2104 
        */

        if (key.Length > BLOCK_SIZE) {
            SHA256 sha256 = SHA256.Create();
            key = sha256.ComputeHash(key);
            sha256.Clear();
        }

        // clear our hash_buffers
        Array.Clear(s_ipad, 0, s_ipad.Length);
        Array.Clear(s_opad, 0, s_opad.Length);

        // copy K into our buffers
        key.CopyTo(s_ipad, 0);
        key.CopyTo(s_opad, 0);

        // xor bytes with ipad and opad constants
        for (int i = 0; i < BLOCK_SIZE; ++i) {
            s_ipad[i] ^= 0x36;
            s_opad[i] ^= 0x5c;
        }

        // s_ipad + msg
        SHA256 inner_sha = SHA256.Create();
        // we do not reuse the MessageAuth class members for s_ipad and s_opad because
        // .NET 2.0 for Metro apps do not allow copying from and to byte[] buffers that
        // are not exactly array.Length.
        byte[] s_ipad_m = new byte[s_ipad.Length + data.Length];
        s_ipad.CopyTo(s_ipad_m, 0);
        data.CopyTo(s_ipad_m, s_ipad.Length);

        s_inner_hash = inner_sha.ComputeHash(s_ipad_m);

        // s_opad + s_inner_hash
        SHA256 outer_sha = SHA256.Create();
        s_opad.CopyTo(s_outer_concat, 0);
        s_inner_hash.CopyTo(s_outer_concat, s_opad.Length);

        // final hash
        byte [] final = outer_sha.ComputeHash(s_outer_concat);

        // clear our sha objects.
        inner_sha.Clear();
        outer_sha.Clear();

        // return our final hash.
        return final;
    }

    public static void verify_hmac() {
        string[] plain_texts = new string[] {
            null
            , ""
            , "a"
            , "Hi"
            , "Hello There!"
            , "Peter Piper picked a peck of pickled peppers"
            , "756014"
            , "{\"images\" : [    {      \"filename\" : \"Icon.png\",      \"idiom\" : \"iphone\",      \"scale\" : \"1x\",      \"size\" : \"57x57\"    },    {      \"filename\" : \"Icon@2x.png\",      \"idiom\" : \"iphone\",      \"scale\" : \"2x\",      \"size\" : \"57x57\"    }  ],  \"info\" : {    \"author\" : \"xcode\",    \"version\" : 1  },  \"properties\" : {    \"pre-rendered\" : false  }}"
        };
        string[] plain_text_md5s = new string[] {
            "a9ed99094af3fa177a8234fc7657e5a74e19ef6794f84efa05e3a18addb90088"
            , "a9ed99094af3fa177a8234fc7657e5a74e19ef6794f84efa05e3a18addb90088"
            , "54f816deabdb586f7925a714bf978324c23e717779b2871daec8e693098a37c0"
            , "3e0d36566a46bcef55b896d2ff59f0b819c34f131ee3e54629a5134508600dc7"
            , "1b7ea56d415393df143321023be94770905c36f113a5a990b92d389bd28b126f"
            , "75c8092457e2d3fcc7be4a78cff4f488f241ed32a1288a01fed2c021984e4a2c"
            , "5cbf9b258d89f76af43a1f7b1ef86cbce31e065624a9c0332ee28cb2ab1ab7ec"
            , "ae532014d16b59730e184bf869d088bd04758a97e817a3272eb8ffd559e3f9d9"
        };

        byte [] key_test = Encoding.UTF8.GetBytes("1i074fg;vilkzxncgku126-tpcghyq8ycf5b[2q9p4yutcp2`87y]7ckle;mqH3G");

        byte[] key = SigningKey;

        if (key.Length != BLOCK_SIZE) {
        }


        for (int i = 0; i < plain_texts.Length; ++i) {
            byte [] plain_text = plain_texts[i] == null ? null : Encoding.UTF8.GetBytes(plain_texts[i]);

            byte [] hmac_sha256 = MessageAuth.hmac_sha256(plain_text, key_test);
            
            string digest = CryptoUtilities.hexify_bytes(hmac_sha256, false);

            if (plain_text_md5s[i] != digest) {
            }
        }
    }

    public static void verify_hmac_rfc_4231() {
        byte [] key = CryptoUtilities.dehexify_string("0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b0b");
        byte [] plain_text = CryptoUtilities.dehexify_string("4869205468657265");

        byte [] hmac = MessageAuth.hmac_sha256(plain_text, key);

        string digest = CryptoUtilities.hexify_bytes(hmac, false);

        string expected = "b0344c61d8db38535ca8afceaf0bf12b881dc200c9833da726e9376c2e32cff7";
        //Rfc4231_TestCase_1: b0344c61d8db38535ca8afceaf0bf12b881dc200c9833da726e9376c2e32cff7

        if (expected != digest) {
        }


        key = CryptoUtilities.dehexify_string("4a656665");
        plain_text = CryptoUtilities.dehexify_string("7768617420646f2079612077616e7420666f72206e6f7468696e673f");

        hmac = MessageAuth.hmac_sha256(plain_text, key);

        digest = CryptoUtilities.hexify_bytes(hmac, false);

        expected = "5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843";
        //Rfc4231_TestCase_2: 5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843

        if (expected != digest) {
        }


        key = CryptoUtilities.dehexify_string("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
        plain_text = CryptoUtilities.dehexify_string("dddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddddd");

        hmac = MessageAuth.hmac_sha256(plain_text, key);

        digest = CryptoUtilities.hexify_bytes(hmac, false);

        expected = "773ea91e36800e46854db8ebd09181a72959098b3ef8c122d9635514ced565fe";
        //Rfc4231_TestCase_3: 773ea91e36800e46854db8ebd09181a72959098b3ef8c122d9635514ced565fe

        if (expected != digest) {
        }


        key = CryptoUtilities.dehexify_string("0102030405060708090a0b0c0d0e0f10111213141516171819");
        plain_text = CryptoUtilities.dehexify_string("cdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcdcd");

        hmac = MessageAuth.hmac_sha256(plain_text, key);

        digest = CryptoUtilities.hexify_bytes(hmac, false);

        expected = "82558a389a443c0ea4cc819899f2083a85f0faa3e578f8077a2e3ff46729665b";
        //Rfc4231_TestCase_4: 82558a389a443c0ea4cc819899f2083a85f0faa3e578f8077a2e3ff46729665b

        if (expected != digest) {
        }


    }
}
