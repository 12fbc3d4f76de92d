/*
 * Holds two small security helpers: a symmetric XOR transform of a string under two keys, and a
 * mapping from a privilege level to its bit-mask value. Neither helper keeps state or touches the
 * database.
 */
using System;
using System.Linq;
using System.Text;

namespace renvevex
{
    internal static class modSecurity
    {
        /// <summary>
        /// XORs each character with one byte from each key, cycling through both keys on their own.
        /// Running the output through again with the same keys gives the input back. Convert.ToByte
        /// throws OverflowException for any key character above 255.
        /// </summary>
        internal static string EncryptDecrypt(string InString, string PrivateKey, string PublicKey)
        {
            // Define XOR encryption-decryption variable
            StringBuilder Result = new StringBuilder();
            string String = InString;
            string Key1 = PrivateKey;
            string Key2 = PublicKey;
            // Each array has one slot more than its key. Only slots 0 to Length-1 are filled, so
            // the last slot stays 0.
            byte[] Key1Asc = new byte[Key1.Length + 1];
            byte[] Key2Asc = new byte[Key2.Length + 1];
            int Index;
            int Index1;
            int Index2;

            for (Index = 0; Index < Key1.Length; Index++)
            {
                Key1Asc[Index] = Convert.ToByte(Key1[Index]);
            }

            for (Index = 0; Index < Key2.Length; Index++)
            {
                Key2Asc[Index] = Convert.ToByte(Key2[Index]);
            }

            // Both key positions start at 1 and cycle through 1 to Length. Example: a 3-character
            // key is read at slots 1, 2, 3, 1, 2, 3 and so on, and slot 0 is never read.
            Index1 = 1;
            Index2 = 1;

            for (Index = 0; Index < String.Length; Index++)
            {
                Result.Append(((char)(String.Substring(Index, 1)[0]
                             ^ Key1Asc[Index1] ^ Key2Asc[Index2])).ToString());

                // The wrap test runs before the increment, so a position equal to the key length
                // resets to 0 and then steps to 1 for the next character.
                if (Index1 == Key1.Length)
                {
                    Index1 = 0;
                }
                if (Index2 == Key2.Length)
                {
                    Index2 = 0;
                }
                Index1 = Index1 + 1;
                Index2 = Index2 + 1;
            }
            return Result.ToString();
        }
        /// <summary>
        /// Translates each listed privilege level into its PrivilegeLevelBitMaskEnum value as an
        /// int. A level not matched by any branch returns 0.
        /// </summary>
        internal static int GetPrivilegeLevelBitMask(PrivilegeLevelEnum pePrivilage)
        {
            int liResult = 0;
            if (pePrivilage == PrivilegeLevelEnum.plNone)
            {
                liResult = (int)PrivilegeLevelBitMaskEnum.NONE;
            }
            else if (pePrivilage == PrivilegeLevelEnum.plShared)
            {
                liResult = (int)PrivilegeLevelBitMaskEnum.SHARED;
            }
            else if (pePrivilage == PrivilegeLevelEnum.plRestrictedOwner)
            {
                liResult = (int)PrivilegeLevelBitMaskEnum.RESTRICTED_OWNER;
            }
            else if (pePrivilage == PrivilegeLevelEnum.plOwner)
            {
                liResult = (int)PrivilegeLevelBitMaskEnum.OWNER;
            }
            else if (pePrivilage == PrivilegeLevelEnum.plRestrictedOwningGroup)
            {
                liResult = (int)PrivilegeLevelBitMaskEnum.RESTRICTED_OWNINGGROUP;
            }
            else if (pePrivilage == PrivilegeLevelEnum.plOwningGroup)
            {
                liResult = (int)PrivilegeLevelBitMaskEnum.OWNINGGROUP;
            }
            else if (pePrivilage == PrivilegeLevelEnum.plRestrictedOrganizationUnit)
            {
                liResult = (int)PrivilegeLevelBitMaskEnum.RESTRICTED_ORGANIZATIONUNIT;
            }
            else if (pePrivilage == PrivilegeLevelEnum.plOrganizationUnit)
            {
                liResult = (int)PrivilegeLevelBitMaskEnum.ORGANIZATIONUNIT;
            }
            else if (pePrivilage == PrivilegeLevelEnum.plRestrictedOrganization)
            {
                liResult = (int)PrivilegeLevelBitMaskEnum.RESTRICTED_ORGANIZATION;
            }
            else if (pePrivilage == PrivilegeLevelEnum.plOrganization)
            {
                liResult = (int)PrivilegeLevelBitMaskEnum.ORGANIZATION;
            }
            // The ten branches compare the same argument, so only the matching one assigns a
            // value.
            return liResult;
        }
    }
}
