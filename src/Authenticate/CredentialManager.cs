/*
 * Stores, reads and deletes one generic credential through the Windows credential API, always
 * under the same target name. A later write replaces the earlier entry. Strings cross as UTF-16,
 * so blob sizes are counted in bytes, two per character. Each native buffer is freed in a finally
 * block, so it is released even when a call fails.
 */
using System;
using System.Runtime.InteropServices;

namespace WebApiDemoClient.Authenticate
{
    /// <summary>
    /// Keeps the program's one generic credential in the Windows Credential Manager: the username
    /// as its user name, the password as its blob and the client id as its comment.
    /// </summary>
    public static class CredentialManager
    {
        private const string TargetName = "WebApiDemoClient";
        /// <summary>
        /// Keeps the credential on this machine across logon sessions, not only for the current
        /// one.
        /// </summary>
        private const int PersistLocalMachine = 2;

        public static bool ReadCredential(out string username, out string password, out string clientId)
        {
            // The outs stay null whenever false is returned, so callers must check the result
            // first.
            username = password = clientId = null;
            IntPtr credentialPointer;
            // Fails, among other cases, when nothing has been saved yet; the pointer is then not
            // freed, as nothing was allocated.
            if (!CredRead(TargetName, CredentialType.Generic, 0, out credentialPointer))
                return false;
            try
            {
                var credential = (Credential)Marshal.PtrToStructure(credentialPointer, typeof(Credential));
                username = credential.UserName;
                // The blob size is in bytes, so it is halved to get characters: a 10-byte blob
                // gives a 5-character password.
                password = Marshal.PtrToStringUni(credential.CredentialBlob, credential.CredentialBlobSize / 2);
                clientId = credential.Comment;
                return true;
            }
            finally
            {
                // Runs after every string has been copied out into managed memory, so the data
                // read stays valid once the buffer is freed.
                CredFree(credentialPointer);
            }
        }

        public static bool WriteCredential(string username, string password, string clientId)
        {
            var credential = new Credential
            {
                Type = CredentialType.Generic,
                TargetName = TargetName,
                Comment = clientId,
                CredentialBlobSize = (password ?? "").Length * 2,
                CredentialBlob = Marshal.StringToCoTaskMemUni(password ?? ""),
                Persist = PersistLocalMachine,
                UserName = username
            };
            try
            {
                return CredWrite(ref credential, 0);
            }
            finally
            {
                // The unmanaged copy of the password is freed whether CredWrite succeeds, fails or
                // throws.
                Marshal.FreeCoTaskMem(credential.CredentialBlob);
            }
        }

        public static bool DeleteCredential()
        {
            // Returns false when there is no saved credential to delete.
            return CredDelete(TargetName, CredentialType.Generic, 0);
        }

        /// <summary>
        /// Field order and types must match the native CREDENTIAL layout exactly, or marshalling
        /// reads the wrong fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct Credential
        {
            public int Flags;
            public CredentialType Type;
            public string TargetName;
            public string Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public int CredentialBlobSize;
            public IntPtr CredentialBlob;
            public int Persist;
            public int AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }

        [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredRead(string target, CredentialType type, int reservedFlag, out IntPtr credentialPointer);

        [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredWrite([In] ref Credential credential, int flags);

        [DllImport("advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredDelete(string target, CredentialType type, int flags);

        [DllImport("advapi32.dll")]
        private static extern void CredFree(IntPtr buffer);
    }
}
