/*
 * Connects the on-screen buttons to a Controller, a Capture and a Record component, and loads
 * motion data from a text file chosen in a native Windows dialog. Toggle buttons keep their state
 * only in their label text, so each handler reads the label to pick a branch and then rewrites it.
 * Import runs in a fixed order: open the dialog through Comdlg32 P/Invoke, stop and clear the
 * controller, read the three header lines, size the arrays, fill them step by step, and hand them
 * to the controller before calling Init.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Security.Policy;
using static UnityEngine.EventSystems.EventTrigger;

namespace Common
{
    public class OpenFileDialog
    {
        /// <summary>
        /// CharSet.Auto lets the runtime pick the character width of the entry point, and it must
        /// match the string fields of the struct passed in.
        /// </summary>
        [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
        public static extern bool GetOpenFileName([In, Out] OpenFileDlg ofd);
    }

    public class SaveFileDialog
    {
        [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
        public static extern bool GetSaveFileName([In, Out] SaveFileDlg ofd);
    }
}

public class UIScript : MonoBehaviour
{
    public Button btnImport;
    public Button btnReload;
    public Button btnStart;
    public Button btnFree;
    public Button btnFull;
    public Button btnSpeedup;
    public Button btnSlowdown;
    public Button btnCapture;
    public Button btnRecord;
    public Button btnColor;
    public Button btnExit;

    /// <summary>
    /// These fields hold the header values of the last imported file; headx and tailx are indexed
    /// by time step first, then by point.
    /// </summary>
    int nt, headn, tailn;
    float dt0, headd, taild;
    Vector2[,] headx, tailx;
    public Controller controller;
    public Capture capture;
    public Record record;

    /// <summary>
    /// Awake runs before Start, so the Full label is already "Full" when OnFull first reads it.
    /// </summary>
    void Awake()
    {
        // UI 设置
        btnFull.transform.GetChild(0).GetComponent<Text>().text = "Full";
        Screen.fullScreen = false;    // 初始窗口模式
    }

    void Start()
    {
        // 按钮注册
        btnImport.onClick.AddListener(OnImport);
        btnReload.onClick.AddListener(OnReload);
        btnStart.onClick.AddListener(OnStart);
        btnFree.onClick.AddListener(OnFree);
        btnFull.onClick.AddListener(OnFull);
        btnSpeedup.onClick.AddListener(OnSpeedup);
        btnSlowdown.onClick.AddListener(OnSlowdown);
        btnCapture.onClick.AddListener(OnCapture);
        btnRecord.onClick.AddListener(OnRecord);
        btnColor.onClick.AddListener(OnColor);
        btnExit.onClick.AddListener(OnExit);
    }

    void OnReload()
    {
        controller.SetTimeInit();
    }

    /// <summary>
    /// A label of "Start" or "Pause" starts the dynamics and shows "Run"; any other label stops
    /// them and shows "Pause".
    /// </summary>
    void OnStart()
    {
        Text label = btnStart.transform.GetChild(0).GetComponent<Text>();
        if (label.text == "Start" || label.text == "Pause")
        {
            controller.RunDynamics();
            label.text = "Run";
            btnStart.targetGraphic.color = Color.green;
        }
        else
        {
            controller.StopDynamics();
            label.text = "Pause";
            btnStart.targetGraphic.color = Color.red;
        }

    }

    void OnFull()
    {
        Text label = btnFull.transform.GetChild(0).GetComponent<Text>();
        // Holding Escape while clicking always takes this branch, whatever the label says; holding
        // A takes the second branch only when this one fails.
        if (label.text == "Full" || Input.GetKey(KeyCode.Escape))
        {
            label.text = "Quit Full";
            Screen.fullScreen = true;
            btnFull.targetGraphic.color = Color.red;
        }
        else if (label.text == "Quit Full" || Input.GetKey(KeyCode.A))
        {
            label.text = "Full";
            Screen.fullScreen = false;
            btnFull.targetGraphic.color = Color.green;
        }
    }

    void OnFree()
    {
        Text label = btnFree.transform.GetChild(0).GetComponent<Text>();
        if (label.text == "Free")
        {
            label.text = "Fixed";
            controller.Free(0);    // 固定相机
            btnFree.targetGraphic.color = Color.red;
        }
        else if (label.text == "Fixed")
        {
            label.text = "Free";
            controller.Free(1);    // 自由相机
            btnFree.targetGraphic.color = Color.green;
        }
    }

    void OnSpeedup()
    {
        controller.Speedup();
    }

    void OnSlowdown()
    {
        controller.Slowdown();
    }

    void OnCapture()
    {
        Common.SaveFileDlg ofd = new Common.SaveFileDlg();
        // The Win32 dialog reads this size to learn which struct layout it was given.
        ofd.structSize = Marshal.SizeOf(ofd);
        ofd.filter = "PNG (*.png)\0*.png\0";
        // Strings of 256 and 64 NUL characters act as output buffers, and maxFile and maxFileTitle
        // tell the dialog their capacity in characters.
        ofd.file = new string(new char[256]);
        ofd.maxFile = ofd.file.Length;
        ofd.fileTitle = new string(new char[64]);
        ofd.maxFileTitle = ofd.fileTitle.Length;
        ofd.initialDir = UnityEngine.Application.dataPath;    // 默认路径
        ofd.title = "保存文件";
        ofd.defExt = "png";
        ofd.templateName = "image.png";
        // The open dialog's flags less OFN_FILEMUSTEXIST, so that a new name can be saved.
        ofd.flags = 0x00080000 | 0x00000800 | 0x00000008;
        // The call returns false on cancel or error, and then no screenshot is taken; on success
        // file holds the chosen path.
        if (Common.SaveFileDialog.GetSaveFileName(ofd))
        {
            capture.StartScreenShot(ofd.file);
        }
    }

    void OnRecord()
    {
        // 导出视频
        record.init();
    }

    void OnColor()
    {
        Text label = btnColor.transform.GetChild(0).GetComponent<Text>();
        if (label.text == "Color")
        {
            label.text = "No color";
            controller.Color(0);    // 取消渲染
            btnColor.targetGraphic.color = Color.red;
        }
        else if (label.text == "No color")
        {
            label.text = "Color";
            controller.Color(1);    // 进行渲染
            btnColor.targetGraphic.color = Color.green;
        }
    }

    void OnExit()
    {
        Application.Quit();
    }

    void OnImport()
    {
        Common.OpenFileDlg ofd = new Common.OpenFileDlg();
        ofd.structSize = Marshal.SizeOf(ofd);
        ofd.file = new string(new char[256]);
        ofd.maxFile = ofd.file.Length;
        ofd.fileTitle = new string(new char[64]);
        ofd.maxFileTitle = ofd.fileTitle.Length;
        ofd.initialDir = UnityEngine.Application.dataPath;    // 默认路径
        ofd.flags = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008; // OFN_EXPLORER|OFN_FILEMUSTEXIST|OFN_PATHMUSTEXIST|OFN_NOCHANGEDIR
        // The dialog writes the chosen path back into ofd.file through the In/Out marshaling, and
        // ParseFile reads it from there.
        if (Common.OpenFileDialog.GetOpenFileName(ofd))
        {
            ParseFile(ofd.file);
        }
    }

    /// <summary>
    /// The file format is three header lines of "count, value", then for each step one skipped
    /// line, headn lines of "x, y" and tailn lines of "x, y". With headn 2, tailn 3 and nt 10, each
    /// step takes 1+2+3=6 lines, so 3+60=63 lines are read.
    /// </summary>
    void ParseFile(string filepath)
    {
        if (!File.Exists(filepath))
        {
            Debug.Log("Find not found");
            return;
        }

        // 解析文件格式
        controller.StopDynamics();    // 关闭计算线程
        // The old model is cleared only after the dynamics have been stopped, and before the new
        // arrays are built.
        controller.Destroy();    // 清空模型
        FileStream fs = new FileStream(filepath, FileMode.Open);
        StreamReader sr = new StreamReader(fs);
        string[] pstr;

        pstr = sr.ReadLine().Split(',');
        headn = int.Parse(pstr[0].Trim());
        headd = float.Parse(pstr[1].Trim());

        pstr = sr.ReadLine().Split(',');
        tailn = int.Parse(pstr[0].Trim());
        taild = float.Parse(pstr[1].Trim());

        pstr = sr.ReadLine().Split(',');
        nt = int.Parse(pstr[0].Trim());
        dt0 = float.Parse(pstr[1].Trim());
        // The controller gets its parameters before controller.Allocate, so its own arrays are
        // sized from the new counts.
        controller.SetParam(headn, headd, tailn, taild, nt, dt0);
        Allocate();
        controller.Allocate();

        for (int it = 0; it < nt; it++)
        {
            // This line separates the steps and is read but not parsed.
            sr.ReadLine();
            for (int i = 0; i < headn; i++)
            {
                pstr = sr.ReadLine().Split(',');
                headx[it, i].x = float.Parse(pstr[0].Trim());
                headx[it, i].y = float.Parse(pstr[1].Trim());
            }
            for (int i = 0; i < tailn; i++)
            {
                pstr = sr.ReadLine().Split(',');
                tailx[it, i].x = float.Parse(pstr[0].Trim());
                tailx[it, i].y = float.Parse(pstr[1].Trim());
            }
        }
        sr.Close();
        // The controller gets the arrays themselves, not copies, before Init is called.
        controller.headx = headx;
        controller.tailx = tailx;
        controller.Init();
    }

    /// <summary>
    /// An array is created only when both of its counts are at least 1; otherwise the field keeps
    /// what it held before, and the parse loop for that part runs zero times.
    /// </summary>
    void Allocate()
    {
        if (nt >= 1 && headn >= 1)
            headx = new Vector2[nt, headn];
        if (nt >= 1 && tailn >= 1)
            tailx = new Vector2[nt, tailn];
    }
}
