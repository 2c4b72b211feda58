// Stand-in for the Live2D Cubism 2 SDK (live2d, live2d.framework; a renderer: keeps what it is given, motions run on engine time, draw does nothing).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace live2d
{
    public static class Live2D
    {
        public const int L2D_RENDER_DRAW_MESH_NOW = 0;
        public const int L2D_RENDER_DRAW_MESH = 1;

        public static bool Initialized { get; private set; }

        public static void init() { Initialized = true; }
    }

    public class Live2DModelUnity
    {
        /// <summary>The canvas size given to every model: the moc format is not read.</summary>
        public const float CanvasWidth = 1024f;

        public byte[] Moc { get; private set; }
        public int RenderMode { get; private set; }
        public int Layer { get; private set; }
        public Matrix4x4 Matrix { get; private set; }
        public readonly Dictionary<int, Texture2D> Textures = new Dictionary<int, Texture2D>();
        /// <summary>Texture index to (destination index, width ratio, height ratio, x, y).</summary>
        public readonly Dictionary<int, float[]> TextureMaps = new Dictionary<int, float[]>();
        /// <summary>The motion the last updateParam applied.</summary>
        public Live2DMotion CurrentMotion { get; internal set; }
        public int Updates { get; private set; }

        public static Live2DModelUnity loadModel(byte[] buf) { return new Live2DModelUnity { Moc = buf }; }

        public void setRenderMode(int mode) { RenderMode = mode; }
        public int getRenderMode() { return RenderMode; }
        public void setLayer(int layer) { Layer = layer; }
        public void setTexture(int no, Texture2D texture) { Textures[no] = texture; }
        public void setTextureMap(int srcIndex, int dstIndex, float scaleX, float scaleY, float offsetX, float offsetY, bool flip)
        {
            TextureMaps[srcIndex] = new[] { dstIndex, scaleX, scaleY, offsetX, offsetY };
        }
        public void setMatrix(Matrix4x4 matrix) { Matrix = matrix; }
        public float getCanvasWidth() { return CanvasWidth; }
        public void update() { Updates++; }
        public void draw() { }
    }

    public class Live2DMotion
    {
        /// <summary>Length of a motion file that holds no frames.</summary>
        public const float DefaultLength = 1f;

        /// <summary>Seconds: the longest parameter track's frame count over the file's $fps (30 when not given).</summary>
        public float Length { get; private set; }

        /// <summary>Reads the text motion format: "$fps=N" and "PARAM=v,v,..." lines.</summary>
        public static Live2DMotion loadMotion(byte[] buf)
        {
            float fps = 30f;
            int frames = 0;
            foreach (string raw in Encoding.UTF8.GetString(buf).Split('\n'))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (eq < 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("$fps")) { float.TryParse(line.Substring(eq + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fps); continue; }
                if (!line.StartsWith("$")) frames = Math.Max(frames, line.Substring(eq + 1).Split(',').Length);
            }
            return new Live2DMotion { Length = frames > 0 && fps > 0 ? frames / fps : DefaultLength };
        }
    }

    public class MotionQueueManager
    {
        Live2DMotion current;
        float startedAt;

        public int startMotion(Live2DMotion motion, bool autoDelete)
        {
            current = motion;
            startedAt = Time.time;
            return 0;
        }

        public bool updateParam(Live2DModelUnity model)
        {
            if (isFinished()) return false;
            model.CurrentMotion = current;
            return true;
        }

        public bool isFinished() { return current == null || Time.time - startedAt >= current.Length; }
    }
}

namespace live2d.framework
{
    public class L2DPose
    {
        public string Json { get; private set; }

        public static L2DPose load(char[] buf) { return new L2DPose { Json = new string(buf) }; }

        /// <summary>Part visibility is a drawing matter; the stand-in draws nothing.</summary>
        public void updateParam(Live2DModelUnity model) { }
    }
}
