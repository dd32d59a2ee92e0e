/*
 * Uploads one stream as a named file to an FTP directory. The constructor stores the base address
 * without trailing slashes plus the login. Upload appends "/" and the file name, then sends the
 * stream's remaining bytes in binary mode with a 10 second timeout. It reports the outcome as a
 * bool instead of throwing.
 */
using System;
using System.IO;
using System.Net;

namespace CalnoRix
{
    /// <summary>
    /// FTP서버로 파일을 올리는 클래스
    /// </summary>
    class FTPClient
    {
        private string address;
        private string user;
        private string password;

        /// <param name="address">ftp://주소:포트/경로</param>
        public FTPClient(string address, string user, string password)
        {
            this.address = address.TrimEnd('/');
            this.user = user;
            this.password = password;
        }

        public bool Upload(string name, Stream stream)
        {
            try
            {
#pragma warning disable SYSLIB0014 // FtpWebRequest: .NET에서 제공하는 FTP 클라이언트
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(address + "/" + name);
#pragma warning restore SYSLIB0014
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(user, password);
                request.UseBinary = true;
                request.Timeout = 10000;

                using (Stream requestStream = request.GetRequestStream())
                {
                    stream.CopyTo(requestStream);
                }

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    // Server replies 226 (ClosingData) or 250 (FileActionOK) count as success; any
                    // exception on the way turns into false below.
                    return response.StatusCode == FtpStatusCode.ClosingData || response.StatusCode == FtpStatusCode.FileActionOK;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
