// Stand-in for Unity's web requests for audio clips: the request reads the file that its file URI
// names and checks that its first bytes are those of its audio type. Nothing is decoded.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unlike Unity, which runs the request in the background and leaves result at InProgress until
    /// it ends, this stub reads the file at once and sets result and error before returning.
    /// </summary>
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, audioType);
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private readonly string uri;
        private readonly AudioType audioType;

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        internal UnityWebRequest(string uri, AudioType audioType)
        {
            this.uri = uri;
            this.audioType = audioType;
        }

        public AsyncOperation SendWebRequest()
        {
            byte[] head = new byte[12];

            try
            {
                using (FileStream stream = File.OpenRead(new Uri(uri).LocalPath))
                {
                    stream.Read(head, 0, head.Length);
                }
            }
            catch (Exception ex)
            {
                result = Result.ConnectionError;
                error = ex.Message;
                return new AsyncOperation();
            }

            if (HasSignature(head))
            {
                result = Result.Success;
            }
            else
            {
                result = Result.DataProcessingError;
                error = "The file's first bytes are not those of " + audioType + " audio.";
            }

            return new AsyncOperation();
        }

        private bool HasSignature(byte[] head)
        {
            string text = Encoding.ASCII.GetString(head);

            switch (audioType)
            {
                case AudioType.OGGVORBIS:
                    return text.StartsWith("OggS");

                case AudioType.WAV:
                    return text.StartsWith("RIFF") && text.Substring(8, 4) == "WAVE";

                case AudioType.MPEG:
                    // An ID3 tag, or the sync bits of an MPEG audio frame.
                    return text.StartsWith("ID3") || (head[0] == 0xFF && (head[1] & 0xE0) == 0xE0);

                default:
                    return false;
            }
        }

        public void Dispose()
        {
        }
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www)
        {
            // Unity decodes the downloaded audio into a clip; this stub returns an empty, unnamed
            // clip.
            return www.result == UnityWebRequest.Result.Success ? new AudioClip() : null;
        }
    }
}
