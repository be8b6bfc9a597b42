// Stand-in for OpenSSL.NET's OpenSSL.Core.Native class (ManagedOpenSsl), holding only the members
// that BWNet calls (OCSConnection, SocketReader, SocketWriter). It binds to the machine's
// OpenSSL 3 (libssl.so.3, libcrypto.so.3); OpenSSL 1.0 names that OpenSSL 3 no longer exports
// (they became macros) are mapped onto the calls those macros expand to.
using System;
using System.Runtime.InteropServices;

namespace OpenSSL.Crypto
{
    // OCSConnection imports this namespace but uses nothing from it.
    internal static class CryptoPlaceholder
    {
    }
}

namespace OpenSSL.Core
{
    public static class Native
    {
        const string SSLDLL = "libssl.so.3";
        const string DLLNAME = "libcrypto.so.3";

        const ulong OPENSSL_INIT_LOAD_CRYPTO_STRINGS = 0x00000002;
        const ulong OPENSSL_INIT_ADD_ALL_CIPHERS = 0x00000004;
        const ulong OPENSSL_INIT_ADD_ALL_DIGESTS = 0x00000008;
        const ulong OPENSSL_INIT_LOAD_CONFIG = 0x00000040;
        const ulong OPENSSL_INIT_LOAD_SSL_STRINGS = 0x00200000;
        const int SSL_CTRL_MODE = 33;

        /// <summary>
        /// Certificate verification callback (SSL_verify_cb).
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int VerifyCertCallback(int ok, IntPtr x509_store_ctx);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        static extern int OPENSSL_init_ssl(ulong opts, IntPtr settings);

        [DllImport(DLLNAME, CallingConvention = CallingConvention.Cdecl)]
        static extern int OPENSSL_init_crypto(ulong opts, IntPtr settings);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        static extern long SSL_CTX_ctrl(IntPtr ctx, int cmd, long larg, IntPtr parg);

        // SSL_library_init() is OPENSSL_init_ssl(0, NULL) in OpenSSL 3; both return 1 on success.
        public static int SSL_library_init()
        {
            return OPENSSL_init_ssl(0, IntPtr.Zero);
        }

        /// <summary>
        /// OPENSSL_init_ssl's result is dropped, so this returns nothing, like OpenSSL 1.0's
        /// SSL_load_error_strings. In OpenSSL 3 the macro for the same call gives 1 or 0.
        /// </summary>
        public static void SSL_load_error_strings()
        {
            OPENSSL_init_ssl(OPENSSL_INIT_LOAD_SSL_STRINGS | OPENSSL_INIT_LOAD_CRYPTO_STRINGS, IntPtr.Zero);
        }

        public static void OPENSSL_add_all_algorithms_conf()
        {
            OPENSSL_init_crypto(OPENSSL_INIT_ADD_ALL_CIPHERS | OPENSSL_INIT_ADD_ALL_DIGESTS | OPENSSL_INIT_LOAD_CONFIG, IntPtr.Zero);
        }

        /// <summary>
        /// Returns the context's mode bitmask after mode is added, as OpenSSL's SSL_CTX_set_mode
        /// does. The long that SSL_CTX_ctrl gives is narrowed to int here.
        /// </summary>
        public static int SSL_CTX_set_mode(IntPtr ctx, int mode)
        {
            return (int)SSL_CTX_ctrl(ctx, SSL_CTRL_MODE, mode, IntPtr.Zero);
        }

        // Still exported (deprecated) by OpenSSL 3, with the same TLS 1.2-only meaning.
        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr TLSv1_2_client_method();

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SSL_CTX_new(IntPtr sslMethod);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SSL_CTX_load_verify_locations(IntPtr ctx, string file, string path);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SSL_CTX_set_verify(IntPtr ctx, int mode, VerifyCertCallback callback);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SSL_CTX_set_cipher_list(IntPtr ctx, string cipher_string);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SSL_new(IntPtr ctx);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SSL_set1_host(IntPtr ssl, string hostname);

        [DllImport(DLLNAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr BIO_new_socket(int sock, int close_flag);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SSL_set_bio(IntPtr ssl, IntPtr read_bio, IntPtr write_bio);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SSL_set_fd(IntPtr ssl, int fd);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SSL_get_error(IntPtr ssl, int ret_code);

        [DllImport(DLLNAME, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint ERR_get_error();

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SSL_set_connect_state(IntPtr ssl);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SSL_connect(IntPtr ssl);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SSL_read(IntPtr ssl, byte[] buf, int len);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SSL_write(IntPtr ssl, byte[] buf, int len);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int SSL_shutdown(IntPtr ssl);

        [DllImport(SSLDLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SSL_free(IntPtr ssl);
    }
}
