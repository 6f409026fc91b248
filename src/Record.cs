/*
 * Records the playback as an MP4. Calling init raises a flag, and the next Update opens a save
 * dialog. When a file is chosen, it starts a coroutine that steps the Controller through every
 * step with SetTime. Each step is rendered from this object's camera into a render texture and
 * saved as a numbered PNG. Finally ffmpeg.exe joins the images at 1/dt frames per second.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Common;
using UnityEngine;
using System.Diagnostics;
using System;
using System.Globalization;
using System.Text;

/// <summary>
/// 录制动画
/// </summary>
public class Record : MonoBehaviour
{
    /// <summary>
    /// Static, so shared by every Record. Start sets them, and TakeHiResShot needs a Camera on this
    /// same object.
    /// </summary>
    private static GameObject camObj;
    private int nt;
    private float dt;
    private float nf;
    private int key;


    private static int resWidth;  // 输出截图高分辨率的宽度
    private static int resHeight;  // 输出截图高分辨率的高度
    public Dictionary<string, Texture2D> outTxt2D = new Dictionary<string, Texture2D>();
    private string filePath;

    public Controller controller;
    private static RenderTexture rt;
    private static Texture2D screenShot;


    void Awake()
    {
        key = 0;
    }

    // Use this for initialization  
    void Start()
    {
        resWidth = Screen.width;
        resHeight = Screen.height;
        camObj = gameObject;
        rt = new RenderTexture(resWidth, resHeight, 24);
        screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGBA32, false);

    }

    // 生成高清截图
    private void TakeHiResShot(string filePath)
    {
        // 截图为高清
        camObj.GetComponent<Camera>().targetTexture = rt;
        // Render draws at once with the positions SetTime just set, without waiting for the next
        // frame.
        camObj.GetComponent<Camera>().Render();
        RenderTexture.active = rt;
        screenShot.ReadPixels(new Rect(0f, 0f, resWidth, resHeight), 0, 0);

        camObj.GetComponent<Camera>().targetTexture = null;
        RenderTexture.active = null;//KEY:用完该成员变量后最好将其设置为空，这样在销毁渲染目标纹理时才不会报错
        byte[] bytes = screenShot.EncodeToPNG();
        File.WriteAllBytes(filePath, bytes);
    }


    private IEnumerator RecordAnimation()
    {
        nt = controller.nt;

        if (nt > 0)
        {
            string dir = Path.GetDirectoryName(filePath);
            string pre = Path.GetFileNameWithoutExtension(filePath);
            // Example: out\run.mp4 gives images in out\images_run named run_0.png, run_1.png and
            // so on.
            string pngDir = dir + "\\images_" + pre;
            //创建临时文件夹，用于存储拍摄的PNG格式截图
            if (!Directory.Exists(pngDir))
                Directory.CreateDirectory(pngDir);

            // There is no yield inside the loop, so all steps are captured within a single frame.
            for (int i = 0; i < nt; i++)
            {
                string pngPath = pngDir + "\\" + pre + "_" + i.ToString() + ".png";
                controller.SetTime(i);
                TakeHiResShot(pngPath);//截图
            }
            if (FFmpeg(dir, pngDir, pre))
                Deldir(pngDir);
            yield return true;
        }
    }
    // 删除指定目录下的所有文件和文件夹
    private void Deldir(string pngdir)
    {
        // Only files are deleted before the folder, since Directory.Delete without recursion needs
        // the folder empty.
        if (Directory.Exists(pngdir))
        {
            string[] files = Directory.GetFileSystemEntries(pngdir);
            foreach (string file in files)
            {
                if (File.Exists(file))
                    File.Delete(file);
            }
            Directory.Delete(pngdir);
        }
    }

    public void init()
    {
        key = 1;
    }


    // 调用FFmpeg容器，将图片序列合并
    // False, with FFmpeg's errors logged, when it fails: the caller then keeps the frames.
    private bool FFmpeg(string dir, string pngdir, string pre)
    {
        string dire = dir.Replace("\\", "/");
        string pngdire = pngdir.Replace("\\", "/");

        string exeName = "ffmpeg.exe";
        string param = " -pattern_type sequence";
        // Invariant culture writes the rate with a dot, not a comma, whatever the system locale.
        param += " -r " + nf.ToString(CultureInfo.InvariantCulture);//帧率
        param += " -f image2";//图像格式
        // Same size as the resolution Controller sets in Awake.
        param += " -s 1920x1080";//大小
        // The pattern _%d matches the unpadded frame numbers written by RecordAnimation.
        param += " -i \"" + pngdire + "/" + pre + "_%d.png\"";
        param += " -vcodec libx264";//H264编码
        param += " -crf 25 ";
        param += "\"" + dire + "/" + pre + ".mp4\"";//输出路径

        // ffmpeg.exe is looked up in StreamingAssets inside the player's <productName>_Data folder
        // beside the executable.
        exeName = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\"
                    + Application.productName + "_Data\\StreamingAssets\\" + exeName;

        System.Diagnostics.Process proc = new System.Diagnostics.Process();
        proc.StartInfo.FileName = exeName;
        proc.StartInfo.Arguments = param;
        proc.StartInfo.UseShellExecute = false;  //是否使用操作系统shell启动
        proc.StartInfo.RedirectStandardInput = true; //接受来自调用程序的输入信息
        proc.StartInfo.RedirectStandardOutput = true; //由调用程序获取输出信息
        proc.StartInfo.RedirectStandardError = true; //重定向标准错误输出
        proc.StartInfo.CreateNoWindow = false; //显示程序窗口
        proc.StartInfo.ErrorDialog = true; //当启动进程失败后，交予windows系统处理
        //输出错误
        StringBuilder errors = new StringBuilder();
        // Collects FFmpeg's error output line by line for the failure log.
        proc.ErrorDataReceived += new DataReceivedEventHandler((sender, e) =>
        {
            errors.AppendLine(e.Data);
        });
        //输出信息
        proc.OutputDataReceived += new DataReceivedEventHandler((sender, e) =>
        {
        });
        proc.Start();//启动程序
        // Nothing is typed to FFmpeg: at the end of its input it answers no to any question, such
        // as whether to overwrite an existing video, instead of waiting for ever.
        proc.StandardInput.Close();

        proc.BeginErrorReadLine(); //开始异步读取
        proc.BeginOutputReadLine(); //开始异步读取

        // Blocks the main thread until encoding ends, so the game stalls meanwhile.
        proc.WaitForExit();//阻塞等待进程结束
        bool done = proc.ExitCode == 0;
        if (!done)
            UnityEngine.Debug.Log("FFmpeg failed with exit code " + proc.ExitCode + ":\n" + errors);
        proc.Close();//关闭进程
        return done;

    }

    // Update is called once per frame
    void Update()
    {
        if (key == 1)
        {
            nt = controller.nt;
            dt = controller.dt;
            // Frames per second for the video: dt = 0.04 gives 25.
            nf = 1.0f / dt;
            SaveFileDlg ofn = new SaveFileDlg();

            ofn.structSize = Marshal.SizeOf(ofn);//得到结构体大小
            ofn.filter = "MP4 (*.mp4)\0*.mp4\0";//过滤器(可处理多条规则)
            // Blank 256- and 64-character buffers give the dialog room to write the chosen path
            // and title; maxFile and maxFileTitle pass their sizes.
            ofn.file = new string(new char[256]);//设置要保存文件的路径
            ofn.maxFile = ofn.file.Length;//设置要保存文件的路径长度
            ofn.fileTitle = new string(new char[64]);//设置最大文件
            ofn.maxFileTitle = ofn.fileTitle.Length;//设置最大文件长度
            ofn.initialDir = UnityEngine.Application.dataPath;//初始化选中文件夹
            ofn.title = "保存文件";//窗口标题
            ofn.defExt = "mp4"; //显示文件的类型
            //注意 一下项目不一定要全选 但是0x00000008项不要缺少
            ofn.templateName = "video.mp4";//显示要保存文件的名称

            ofn.flags = 0x00080000 | 0x00000800 | 0x00000008;//OFN_EXPLORER|OFN_PATHMUSTEXIST|OFN_NOCHANGEDIR
            if (SaveFileDialog.GetSaveFileName(ofn)) //调用保存文件对话框。 如果用户选择一个文件，GetSaveFileName将返回true并且返回指定的文件名
            {
                filePath = ofn.file;//选择的文件路径;
                // A previous video of that name is removed first.
                if (File.Exists(filePath))
                    File.Delete(filePath);
                StartCoroutine(RecordAnimation());
            }
            // Cleared whatever the dialog returns, so each init call opens one dialog.
            key = 0;
        }
    }
}
