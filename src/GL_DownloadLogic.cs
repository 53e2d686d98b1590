/*
 * Downloads an ad video into the app's persistent data folder and tells the window ad once the
 * video is stored. Init must run first to fix _filePath. DownloadVideo then binds _file to that
 * path and runs the DownFile coroutine on the small ad manager. A successful reply's bytes are
 * written to the file before VideoDownloadSuccessful is called. IsFileExist lets callers skip a
 * repeat download.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class GL_DownloadLogic
{
    public string _filePath;
    private FileInfo _file;

    public void Init(string path)
    {
        _filePath = Application.persistentDataPath + "/" + path;
    }

    public void DownloadVideo(string path)
    {
        _file = new FileInfo(_filePath);
        Singleton.Instance.m_SmallAdMgr.StartCoroutine(DownFile(path));
    }

    private IEnumerator DownFile(string url)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            // A network error or an HTTP error reply is logged; neither is written to the file.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.LogError("~~~广告视频下载成功");
                CreatFile(www.downloadHandler.data);
                Singleton.Instance.m_SmallAdMgr.m_WindowAD.VideoDownloadSuccessful();
            }
        }
    }

    private void CreatFile(byte[] bytes)
    {
        // Create truncates an existing file, so each new video replaces the previous one at the
        // same path.
        FileStream fs = _file.Create();
        fs.Write(bytes, 0, bytes.Length);
        fs.Close();
        fs.Dispose();
    }

    public bool IsFileExist()
    {       
        if (File.Exists(_filePath))
        {
            return true;
        }
        return false;
    }
}
