using System;
using System.Collections.Generic;

using AlnoZa.Utils;
using Newtonsoft.Json.Linq;

namespace FreeAllDownload
{
    /// <summary>
    /// Reads the media info that the download engine writes (dlhpr.getMediaUrlInfo_raw, a JSON
    /// object). The top-level values go into the property set under the keys that
    /// VideoDownloadHelper.DetectItem reads; the streams go into m_vStreams.
    /// </summary>
    public class VideoInfoDeserializer
    {
        public List<VssHelpers.StreamDef> m_vStreams;

        private PropsProvider m_props;
        private string m_lastError;

        public VideoInfoDeserializer(PropsProvider props)
        {
            m_props = props;
            m_vStreams = new List<VssHelpers.StreamDef>();
            m_lastError = "";
        }

        public string getLastError()
        {
            return m_lastError;
        }

        /// <summary>Returns 0 when the text was read, 1 when it is not the engine's media info.</summary>
        public uint parse(string text)
        {
            m_vStreams.Clear();
            try
            {
                JObject info = JObject.Parse(text);

                // DetectItem asks containsKey of the first key and reads the value with the
                // second, so each value is stored under both.
                SetValue(info, "duration", 67280, 67300);
                SetValue(info, "thumbnail", 67320, 67334);
                SetValue(info, "title", 67348, 67362);
                SetValue(info, "cookies", 67376, 67394);
                SetValue(info, "user", 67412, 67424);
                SetValue(info, "upload_date", 67436, 67468);
                SetValue(info, "plugin", 67500, 67516);

                JArray streams = info["streams"] as JArray;
                if (streams != null)
                {
                    foreach (JToken stream in streams)
                    {
                        VssHelpers.StreamDef def = new VssHelpers.StreamDef();
                        def.StreamUrl = (string)stream["url"];
                        def.VideoFormat = (AlnoZa.dlhpr_extern.WebMediaFormatType)Enum.Parse(typeof(AlnoZa.dlhpr_extern.WebMediaFormatType), (string)stream["format"]);
                        def.FrameWidth = (uint)stream["width"];
                        def.FrameHeight = (uint)stream["height"];
                        def.Size = (ulong)stream["size"];
                        def.FormatId = (string)stream["format_id"];
                        def.DRStandard = VssHelpers.GetDRStandard(def.FrameHeight);
                        m_vStreams.Add(def);
                    }
                }
            }
            catch (Exception ex)
            {
                m_lastError = ex.Message;
                m_vStreams.Clear();
                return 1;
            }
            return 0;
        }

        private void SetValue(JObject info, string name, int key, int valueKey)
        {
            JToken value = info[name];
            if (value == null || value.Type == JTokenType.Null)
            {
                return;
            }
            object data = value.Type == JTokenType.Integer ? (object)(int)value : (string)value;
            m_props.set(StringTable.StringTable.GetString(key), data);
            m_props.set(StringTable.StringTable.GetString(valueKey), data);
        }
    }
}
