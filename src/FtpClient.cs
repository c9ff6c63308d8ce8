using System;
using System.IO;
using System.Net;
using System.Text;

/// <summary>
/// One request at a time. The request and stream fields are shared between calls, so an instance
/// must not be used concurrently.
/// </summary>
public class FtpClient {
    string host = null;
    string user = null;
    string pass = null;
    FtpWebRequest ftpRequest = null;
    FtpWebResponse ftpResponse = null;
    Stream ftpStream = null;
    int bufferSize = 2048;
    /* Construct Object */
    public FtpClient(string hostIP, string userName, string password) {
        host = hostIP;
        user = userName;
        pass = password;
    }

    /* Download File */
    public bool Download(string remoteFile, string localFile) {
        bool success = true;
        try {
            /* Create an FTP Request */
            ftpRequest = (FtpWebRequest)FtpWebRequest.Create(host + "/" + remoteFile);
            /* Log in to the FTP Server with the User Name and Password Provided */
            ftpRequest.Credentials = new NetworkCredential(user, pass);
            /* When in doubt, use these options */
            ftpRequest.UseBinary = true;
            ftpRequest.UsePassive = true;
            ftpRequest.KeepAlive = true;
            /* Specify the Type of FTP Request */
            ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
            /* Establish Return Communication with the FTP Server */
            ftpResponse = (FtpWebResponse)ftpRequest.GetResponse();
            /* Get the FTP Server's Response Stream */
            ftpStream = ftpResponse.GetResponseStream();
            /* Open a File Stream to Write the Downloaded File */
            FileStream localFileStream = new FileStream(localFile, FileMode.Create);
            /* Buffer for the Downloaded Data */
            byte[] byteBuffer = new byte[bufferSize];
            // Copies in 2048-byte chunks until Read returns 0.
            int bytesRead = ftpStream.Read(byteBuffer, 0, bufferSize);
            /* Download the File by Writing the Buffered Data Until the Transfer is Complete */
            try {
                while (bytesRead > 0) {
                    localFileStream.Write(byteBuffer, 0, bytesRead);
                    bytesRead = ftpStream.Read(byteBuffer, 0, bufferSize);
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.ToString());
                success = false;
            }
            /* Resource Cleanup */
            localFileStream.Close();
            ftpStream.Close();
            ftpResponse.Close();
            ftpRequest = null;
        } catch (Exception ex) { Console.WriteLine(ex.ToString()); success = false; }
        return success;
    }
    /* Upload File */
    private bool UploadStream(string remoteFile, Stream localStream) {
        bool success = true;
        try {
            /* Create an FTP Request */
            ftpRequest = (FtpWebRequest) FtpWebRequest.Create(host + "/" + remoteFile);
            /* Log in to the FTP Server with the User Name and Password Provided */
            ftpRequest.Credentials = new NetworkCredential(user, pass);
            /* When in doubt, use these options */
            ftpRequest.UseBinary = true;
            ftpRequest.UsePassive = true;
            ftpRequest.KeepAlive = true;
            /* Specify the Type of FTP Request */
            ftpRequest.Method = WebRequestMethods.Ftp.UploadFile;
            /* Establish Return Communication with the FTP Server */
            ftpStream = ftpRequest.GetRequestStream();
            /* Buffer for the Uploaded Data */
            byte[] byteBuffer = new byte[bufferSize];
            int bytesRead = localStream.Read(byteBuffer, 0, bufferSize);
            /* Upload the File by Sending the Buffered Data Until the Transfer is Complete */
            try {
                while (bytesRead != 0) {
                    ftpStream.Write(byteBuffer, 0, bytesRead);
                    bytesRead = localStream.Read(byteBuffer, 0, bufferSize);
                }
            } catch (Exception ex) {
                Console.WriteLine(ex.ToString());
                success = false;
            }
            /* Resource Cleanup */
            localStream.Close();
            ftpStream.Close();
            ftpRequest = null;
        } catch (Exception ex) { Console.WriteLine(ex.ToString()); success = false; }
        return success;
    }

    /* Upload local File */
    public bool UploadFile(string remoteFile, string localFile) {
        // FileMode.Open throws outside the try if the file is missing, so callers must catch it.
        FileStream localStream = new FileStream(localFile, FileMode.Open);
        return UploadStream(remoteFile, localStream);
    }

    public bool UploadText(string remoteFile, string text) {
        /* Open a Memory Stream with the Text to Upload */
        MemoryStream localStream = new MemoryStream(Encoding.UTF8.GetBytes(text ?? String.Empty));
        return UploadStream(remoteFile, localStream);
    }
}
