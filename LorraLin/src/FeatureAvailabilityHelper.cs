/*
 * Reads an encrypted feature string from the local machine registry once, decrypts it with RC2 and
 * exposes one state per feature. The private constructor reads the value, Initialize derives the
 * key, and Decode turns each decrypted byte into a map entry keyed by the feature name.
 * GetFeatureState only reads that map. Any failure along the way leaves the map empty or partly
 * filled, which callers see as Unknown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.IO;

namespace LorraLin
{
#region Enums

    /// <summary>
    /// Values are positions in the decrypted byte sequence: byte 0 belongs to AdvancedUserSettings
    /// and byte 1 to EstimatedNumberOfParticipants.
    /// </summary>
    public enum Features : int
    {
        AdvancedUserSettings = 0,
        EstimatedNumberOfParticipants
    }

    public enum FeatureState : int
    {
        Enabled = 0,
        Disabled,
        Hidden,
        Unknown
    }

#endregion

    public class FeatureAvailabilityHelper
    {
#region Private Members

        /// <summary>
        /// Initialization vector handed to the RC2 decryptor in Decode.
        /// </summary>
        private static byte[] ivBytes = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };

        private static FeatureAvailabilityHelper m_Instance = null;
        private string m_FeatureAvailability = "";
        private MD5CryptoServiceProvider md5Prov;
        private byte[] secretKey;
        /// <summary>
        /// Maps a feature's enum name to the one-character code read from the decrypted data.
        /// </summary>
        private Dictionary<string, string> m_FeatureMap = new Dictionary<string,string>();
#endregion

#region Static Methods

        /// <summary>
        /// Builds the instance on the first call, so the registry is read once and later calls get
        /// the same map.
        /// </summary>
        public static FeatureAvailabilityHelper GetInstance()
        {
            if( m_Instance == null )
            {
                m_Instance = new FeatureAvailabilityHelper();
            }

            return m_Instance;
        }

#endregion

#region Public Members

        public FeatureState GetFeatureState( Features feature )
        {
            // Features with no entry, for example when the registry value was absent or decoded to
            // fewer bytes than there are features, report Unknown.
            if( m_FeatureMap.ContainsKey( Convert.ToString( feature )) == false )
            {
                return FeatureState.Unknown;
            }

            string val = m_FeatureMap[ Convert.ToString( feature )];

            // Codes are case sensitive, so a decrypted 'e' falls to the default branch and yields
            // Unknown.
            switch( val )
            {
                case "E": return FeatureState.Enabled;

                case "D": return FeatureState.Disabled;

                case "H": return FeatureState.Hidden;

                default:
                    break;
            }

            return FeatureState.Unknown;
        }

#endregion

#region Private Methods

        private FeatureAvailabilityHelper()
        {
            try
            {
                m_FeatureMap.Clear();

                //64 bit systems
                RegistryKey reg = Registry.LocalMachine.OpenSubKey( "SOFTWARE\\DorlaVex\\DalsaDex Conferencing Outlook Plugin\\Application Settings", false );
             
                // Falls back to the 32-bit registry view path when the first key is absent; if
                // both are absent reg stays null, GetValue throws, and the catch leaves the
                // feature map empty.
                if ( reg == null )
                {
                    reg = Registry.LocalMachine.OpenSubKey( "SOFTWARE\\Wow6432Node\\DorlaVex\\DalsaDex Conferencing Outlook Plugin\\Application Settings", false );
                }

                m_FeatureAvailability = (string) reg.GetValue( "featureAvailability", "" );
                
                // Initialize must run before Decode, because Decode uses the key it sets.
                Initialize();
                
                Decode( m_FeatureAvailability );
            }
            catch( System.Exception )
            {
                m_FeatureAvailability = "";
            }
        }

        private void Initialize()
        {
            try
            {
                md5Prov = new MD5CryptoServiceProvider();
                string KEY = "";
                byte[] byteSecretKey = System.Text.Encoding.ASCII.GetBytes(KEY);
                // An MD5 digest is 16 bytes, which is a valid RC2 key length.
                secretKey = md5Prov.ComputeHash(byteSecretKey);
            }
            catch (System.Exception )
            {
            }
        }

        private void Decode( string cipherText )
        {
            try
            { 
                if (cipherText == null)
                {
                    return;
                }

                // Odd-length or non-hex input makes StringToByteArray return null, so the
                // MemoryStream constructor throws and the catch leaves the map empty.
                byte[] encryptedText = StringToByteArray(cipherText);
                RC2CryptoServiceProvider rc2Prov = new RC2CryptoServiceProvider();
                
                rc2Prov.Mode = CipherMode.CBC;
                rc2Prov.Padding = PaddingMode.PKCS7;
                
                rc2Prov.Key = secretKey;
                rc2Prov.IV = ivBytes;
                ICryptoTransform decryptor = rc2Prov.CreateDecryptor();
                
                byte[] encryptedBytes = System.Text.Encoding.UTF8.GetBytes(cipherText);

                MemoryStream memStream = new MemoryStream(encryptedText);
                CryptoStream encStream = new CryptoStream(memStream, decryptor, CryptoStreamMode.Read);

                int val = 0;
                int featureIndex = 0;

                // Each decrypted byte becomes the state code of the feature at the same index
                // until the stream ends. Indexes past the last enum member are stored under their
                // digits, since Convert.ToString of an undefined enum value gives its number.
                // Entries added before an exception stay in the map.
                do
                {
                    val = encStream.ReadByte();
            
                    if( val != -1 )
                    {
                        Features feature = (Features) featureIndex;
                        string featureState = new string((char)val, 1);
                        m_FeatureMap.Add( Convert.ToString( feature ), featureState );
                    }
            
                    featureIndex++;

                } while( val != -1 );
            }
            catch (System.Exception)
            {
            }
        }

#endregion

#region Static Methods
        public static byte[] StringToByteArray(string hex)
        {
            try
            {
                int NumberChars = hex.Length;
  
                // Two hex characters make one byte, for example "4A" gives 74; an odd trailing
                // character makes Substring throw and the method returns null.
                byte[] bytes = new byte[NumberChars / 2];
  
                for (int i = 0; i < NumberChars; i += 2)
                {
                    bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
                }
  
                return bytes;
            }
            catch (System.Exception)
            {
                return null;
            }
        }


#endregion

    }
}
