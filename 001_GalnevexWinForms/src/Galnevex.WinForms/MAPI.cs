/*
 * Collects To and CC recipients and attachment paths in lists. SendMailPopup then builds a Simple
 * MAPI message, copies both lists into unmanaged arrays and calls MAPISendMail so the mail program
 * opens its new-message window. A finally block frees the arrays whether the call returns or
 * throws. The lists are never cleared, so a second SendMailPopup on the same instance sends
 * everything added so far again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Wysyłanie wiadomości przez domyślny program pocztowy systemu Windows (Simple MAPI).
    /// </summary>
    public class MAPI
    {
        /// <summary>
        /// MAPI_LOGON_UI lets the mail client prompt for a logon. MAPI_DIALOG shows the message
        /// window so the user can edit and send the message.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        /// <summary>
        /// Values written into MapiRecipDesc.recipClass.
        /// </summary>
        private const int MAPI_TO = 1;
        private const int MAPI_CC = 2;
        private const int MAPI_E_FAILURE = 2;

        private readonly List<MapiRecipDesc> recipients = new List<MapiRecipDesc>();
        private readonly List<string> attachments = new List<string>();

        /// <summary>
        /// MapiMessage is a class with sequential layout, so it is passed to the native call as a
        /// pointer to the structure.
        /// </summary>
        [DllImport("MAPI32.DLL")]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        public void AddRecipientTo(string email)
        {
            AddRecipient(email, MAPI_TO);
        }

        public void AddRecipientCC(string email)
        {
            AddRecipient(email, MAPI_CC);
        }

        public void AddAttachment(string fileName)
        {
            attachments.Add(fileName);
        }

        /// <summary>
        /// Otwiera okno nowej wiadomości programu pocztowego.
        /// </summary>
        /// <returns>Kod MAPI: 0 wysłano, 1 użytkownik zrezygnował, powyżej 1 błąd (także brak MAPI w systemie)</returns>
        public int SendMailPopup(string subject, string body)
        {
            MapiMessage message = new MapiMessage() { subject = subject, noteText = body };
            // The out parameters write the counts straight into the message. Free later walks
            // exactly recipCount and fileCount entries, so each count must match the length of its
            // array.
            message.recips = GetRecipients(out message.recipCount);
            message.files = GetAttachments(out message.fileCount);
            try
            {
                // Zero session and window handles mean there is no existing MAPI session and no
                // parent window.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            catch (Exception)
            {
                return MAPI_E_FAILURE;
            }
            finally
            {
                Free(message.recips, typeof(MapiRecipDesc), message.recipCount);
                Free(message.files, typeof(MapiFileDesc), message.fileCount);
            }
        }

        /// <summary>
        /// Null or empty addresses are dropped. The display name is the bare address, and the
        /// address gets the "SMTP:" type prefix.
        /// </summary>
        private void AddRecipient(string email, int recipientClass)
        {
            if (string.IsNullOrEmpty(email))
                return;
            recipients.Add(new MapiRecipDesc() { recipClass = recipientClass, name = email, address = "SMTP:" + email });
        }

        private IntPtr GetRecipients(out int count)
        {
            count = recipients.Count;
            return ToArray(recipients);
        }

        private IntPtr GetAttachments(out int count)
        {
            List<MapiFileDesc> files = new List<MapiFileDesc>();
            foreach (string fileName in attachments)
                files.Add(new MapiFileDesc() { position = -1, path = fileName, name = Path.GetFileName(fileName) });
            count = files.Count;
            return ToArray(files);
        }

        /// <summary>
        /// Returns IntPtr.Zero for an empty list, which goes to MAPI together with a count of 0.
        /// Otherwise it allocates count × size bytes in one block and marshals element i at offset
        /// i × size. StructureToPtr also allocates unmanaged copies of the string fields.
        /// </summary>
        private static IntPtr ToArray<T>(List<T> items)
        {
            if (items.Count == 0)
                return IntPtr.Zero;
            int size = Marshal.SizeOf(typeof(T));
            IntPtr array = Marshal.AllocHGlobal(items.Count * size);
            for (int i = 0; i < items.Count; i++)
                Marshal.StructureToPtr(items[i], new IntPtr(array.ToInt64() + i * size), false);
            return array;
        }

        /// <summary>
        /// For each entry, DestroyStructure releases the unmanaged strings made by StructureToPtr,
        /// and FreeHGlobal then releases the block. With two entries of size S, these are at array
        /// and array + S.
        /// </summary>
        private static void Free(IntPtr array, Type type, int count)
        {
            if (array == IntPtr.Zero)
                return;
            int size = Marshal.SizeOf(type);
            for (int i = 0; i < count; i++)
                Marshal.DestroyStructure(new IntPtr(array.ToInt64() + i * size), type);
            Marshal.FreeHGlobal(array);
        }

        /// <summary>
        /// The field order matches the Simple MAPI structure and must not be changed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }
    }
}
