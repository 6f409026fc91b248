/*
 * Plays back precomputed 2D paths of two groups of bodies, heads and tails, as cloned sprites.
 * SetParam stores counts, sprite sizes, the step count nt and the time step, and Allocate sizes
 * the per-step arrays. Init then reads the positions in headx and tailx and derives a speed and
 * colour for each body at each step. It also clones the sprites and calls SetCamera to fit the
 * view and build the grid. RunDynamics calls UpdatePos every dt seconds, which shows step mt and
 * loops back to step 0 after nt steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using System.IO;
using System;

public class Controller : MonoBehaviour
{
    /// <summary>
    /// Prototype cloned once per head by Init; each clone's starting material colour is kept in
    /// headc0.
    /// </summary>
    public GameObject head;// 主人公对象
    public GameObject tail;// 主人公对象
    public GameObject orig;// 待复制对象
    public GameObject origin; //主人公跟随对象
    /// <summary>
    /// Indexed [step, body], from 0 to nt-1 and 0 to headn-1; tailx uses the same layout with
    /// tailn.
    /// </summary>
    public Vector2[,] headx;//每个时刻位置
    public Vector2[,] tailx;//每个时刻位置
    private int headn; //对象数目
    private int tailn; //对象数目
    public int nt; //时间步
    private int mt; //当前步数
    private int gridN; //网格边数
    private float gridD; //网格宽度
    /// <summary>
    /// Recorded time step: Init divides position differences by it to get speeds, and it is the
    /// starting playback interval.
    /// </summary>
    private float dt0; //本帧时间间隔
    /// <summary>
    /// Seconds between UpdatePos calls. InvokeRepeating reads it only when started, so Speedup and
    /// Slowdown restart the loop.
    /// </summary>
    public float dt; //播放时间间隔
    private float headd; //默认对象大小 x
    private float taild; //默认对象大小 x
    private float cameraHeight; //视窗高度
    private float cameraWidth; //视窗宽度
    private float cameraHeight0; //视窗高度
    private float cameraWidth0; //视窗宽度
    private float orthographicSize; //视窗正交投影
    private float aspectRatio; //视窗宽比
    private float scale;
    private float DisplayScale; //放缩比例
    /// <summary>
    /// Filled by Init with the speed of each body at each step.
    /// </summary>
    private float[,] headf;//每个时刻合力大小
    private Color[,] headc;//每个时刻颜色
    private float[,] tailf;//每个时刻合力大小
    private Color[,] tailc;//每个时刻颜色
    /// <summary>
    /// A value of 0 moves the camera to camera_pos[mt] each step; any other value holds it at
    /// camera_pos[0]. SetCamera sets it to 1.
    /// </summary>
    private int iFree; //是否跟随
    /// <summary>
    /// A value of 1 shows the speed colours; any other value shows the colours captured in headc0
    /// and tailc0.
    /// </summary>
    private int iColor; //是否Color
    private Color[] headc0;//每个时刻颜色
    private Color[] tailc0;//每个时刻颜色
    private Vector2 camera_size;
    private Vector2 spriteSize;
    private Vector2[] camera_pos;
    private Vector2[,] headv;
    private Vector2[,] tailv;
    public List<GameObject> heads = new List<GameObject>();// 所有对象 n
    public List<GameObject> tails = new List<GameObject>();// 所有对象 n
    public GameObject camera_obj;
    /// <summary>
    /// grid1 and grid2 hold the lower-left and upper-right grid corners for each step, and origx
    /// holds the centre; only step 0 is passed to DrawGrid.
    /// </summary>
    private Vector3[] grid1;
    private Vector3[] grid2;
    private Vector3[] origx;
    public DrawGrid drawGrid;
    public string flog;


    private void Awake()
    {
        // Full-screen 1920x1080, the same size Record passes to FFmpeg for the video.
        Screen.SetResolution(1920, 1080, true);
        string exeFullPath = Process.GetCurrentProcess().MainModule.FileName;//获取应用程序的完全限定路径,包括可执行文件的名称
        flog = Path.GetDirectoryName(exeFullPath) + "\\"+"log.txt";
    }
    public void RunDynamics()
    {
        // Calls UpdatePos at once, then every dt seconds, by method name.
        InvokeRepeating("UpdatePos", 0.0f, dt);
    }
    public void StopDynamics()
    {
        CancelInvoke("UpdatePos");
    }
    public void RestartDynamics()
    {
        // Cancelling first keeps a single repeating loop, now using the current dt.
        CancelInvoke("UpdatePos");
        InvokeRepeating("UpdatePos", 0.0f, dt);
    }
    private void UpdatePos()
    {

        if (nt > 0)
        {
            if (iFree == 0)
            {
                // z = -10 places the camera in front of the sprites, which lie at z = 0.
                camera_obj.GetComponent<Camera>().transform.position = new Vector3(camera_pos[mt].x, camera_pos[mt].y, -10);
            }
            else
            {
                camera_obj.GetComponent<Camera>().transform.position = new Vector3(camera_pos[0].x, camera_pos[0].y, -10);
            }
            if (headn > 0)
            {
                for (int i = 0; i < headn; i++)
                {
                    heads[i].transform.position = headx[mt, i];
                    if (iColor == 1)
                    {

                        // Reading material gives each renderer its own material copy, so every
                        // body can hold a different colour.
                        heads[i].GetComponent<Renderer>().material.color = headc[mt, i];
                    }
                    else
                    {
                        heads[i].GetComponent<Renderer>().material.color = headc0[i];
                    }

                }
            }
            if (tailn > 0)
            {
                for (int i = 0; i < tailn; i++)
                {
                    tails[i].transform.position = tailx[mt, i];
                    if (iColor == 1)
                    {
                        tails[i].GetComponent<Renderer>().material.color = tailc[mt, i];
                    }
                    else
                    {
                        tails[i].GetComponent<Renderer>().material.color = tailc0[i];
                    }

                }
            }
            // Loops playback: with nt = 3, mt goes 0, 1, 2, 0.
            mt++;
            if (mt == nt)
            {
                mt = 0;
            }
        }
    }

    public void Init()
    {
        mt = 0;
        DisplayScale = 1.5f;
        iColor = 1;
        // Peak speed over all heads (and, for tmax, all tails) and all steps; dividing by it
        // scales every speed into 0 to 1.
        float hmax = 0.0f;
        float tmax = 0.0f;
        for (int i = 0; i < headn; i++)
        {
            for (int j = 0; j < nt-1; j++)
            {
                // Speed between steps j and j+1: moving from (0,0) to (3,4) with dt0 = 0.5 gives 5
                // / 0.5 = 10.
                Vector3 vf = (headx[j + 1, i] - headx[j, i]) / dt0;
                if (hmax < vf.magnitude) 
                {
                        hmax = vf.magnitude;
                }
                headf[j, i] = vf.magnitude;
            }
            // The last step has no next position, so it repeats the speed of the step before it.
            headf[nt - 1, i] = headf[nt - 2, i];
        }
        for (int i = 0; i < headn; i++)
        {
            for (int j = 0; j < nt; j++)
            {
                // Heads fade their red channel as speed rises: (1 - v/hmax)^10, so v = hmax gives
                // 0 and v = 0.5*hmax gives about 0.001. If every head stands still, hmax stays 0
                // and every head keeps a red channel of 1.
                headc[j, i] =new Color((float)Math.Pow(1- (hmax > 0 ? headf[j, i]/ hmax : 0),10),1,1,1) ;
            }
        }
        for (int i = 0; i < tailn; i++)
        {
            for (int j = 0; j < nt - 1; j++)
            {
                Vector3 vf = (tailx[j + 1, i] - tailx[j, i]) / dt0;
                if (tmax < vf.magnitude)
                {
                    tmax = vf.magnitude;
                }
                tailf[j, i] = vf.magnitude;
            }
            tailf[nt - 1, i] = tailf[nt - 2, i];
        }
        for (int i = 0; i < tailn; i++)
        {
            for (int j = 0; j < nt; j++)
            {
                // Same curve as the heads, but on the green channel and scaled by the tails' own
                // peak tmax.
                tailc[j, i] = new Color(1, (float)Math.Pow(1 - (tmax > 0 ? tailf[j, i] / tmax : 0), 10), 1,1);
            }
        }

        heads = new List<GameObject>();
        for (int i = 0; i < headn; i++)
        {
            heads.Add(Instantiate(head));
            heads[i].transform.localScale = new Vector2(headd, headd);
            heads[i].transform.position = headx[0, i];
            // Captured before the speed colour replaces it, so an iColor other than 1 restores the
            // prototype colour.
            headc0[i]= heads[i].GetComponent<Renderer>().material.color;
            if (iColor == 1)
            {
                heads[i].GetComponent<Renderer>().material.color = headc[0,i];
            }
        }
        tails = new List<GameObject>();
        for (int i = 0; i < tailn; i++)
        {
            tails.Add(Instantiate(tail));
            tails[i].transform.localScale = new Vector2(taild, taild);
            tails[i].transform.position = tailx[0, i];
            tailc0[i] = tails[i].GetComponent<Renderer>().material.color;
            if (iColor == 1)
            {
                tails[i].GetComponent<Renderer>().material.color = tailc[0, i];
            }
        }
        for (int i = 0; i < nt; i++)
        {
            // The camera follows the last head, so this needs at least one head.
            camera_pos[i] = headx[i, headn - 1];
        }
        origin = Instantiate(orig);
        origin.transform.localScale = new Vector2(headd, headd);
        origin.transform.position = new Vector3(camera_pos[0].x, camera_pos[0].y,0);
        SetCamera();

    }

    public void Allocate()
    {

        // Nothing is created unless there is at least one step and one head. Tail arrays also need
        // at least one tail; otherwise they stay as they were.
        if (nt >= 1 && headn >= 1 )
        {
            if (headn >= 1)
            {
                headx = new Vector2[nt, headn];
                headv = new Vector2[nt, headn];
                headf = new float[nt, headn];
                headc = new Color[nt, headn];
                headc0 = new Color[headn];
            }
            if (tailn >= 1)
            {
                tailx = new Vector2[nt, tailn];
                tailv = new Vector2[nt, tailn];
                tailf = new float[nt, tailn];
                tailc = new Color[nt, tailn];
                tailc0 = new Color[tailn];
            }
            camera_pos = new Vector2[nt];
            grid1 = new Vector3[nt];
            grid2 = new Vector3[nt];
            origx = new Vector3[nt];
        }

    }
    public void SetParam(int headnRecv, float headdRecv, int tailnRecv, float taildRecv, int ntRecv, float dtRecv)
    {
        // Only stores the values; Allocate and Init read them later.
        headn = headnRecv;
        headd = headdRecv;

        tailn = tailnRecv;
        taild = taildRecv;

        dt0 = dtRecv;
        nt = ntRecv;
    }

    public void GetParam(out int ntSend)
    {
        ntSend = nt;
    }

    /// <summary>
    /// Calls with an argument inside this method resolve to Unity's Object.Destroy, not to this
    /// method.
    /// </summary>
    public void Destroy()
    {
        // Clones are removed only when the list length equals the current headn, so changing headn
        // with SetParam after Init leaves them in place.
        if (heads.Count > 0 && heads.Count == headn)
        {
            for (int i = 0; i < headn; i++)
            {
                Destroy(heads[i]);
            }
            heads.Clear();
        }
        if (tails.Count > 0 && tails.Count == tailn)
        {
            for (int i = 0; i < tailn; i++)
            {
                Destroy(tails[i]);
            }
            tails.Clear();
        }
        Destroy(origin);
    }
    public void SetPos()
    {

    }

    /// <summary>
    /// Fits the orthographic camera to the widest spread of all bodies at any single step, then
    /// sets the grid corners around each camera position.
    /// </summary>
    public void SetCamera()
    {
        float minx = 1000000, miny = 1000000, maxx = -1000000, maxy = -1000000; ;
        float spreadx = -1, spready = -1;
        for (int i = 0; i < nt; i++)
        {
            // Reset each step, so spreadx and spready are the largest per-step extents, not the
            // extent over the whole run.
            minx = 1000000; 
            miny = 1000000;
            maxx = -1000000; 
            maxy = -1000000; 
            for (int j = 0; j < headn; j++)
            {
                if (minx > headx[i,j].x)
                {
                    minx = headx[i, j].x;
                }
                if (miny > headx[i, j].y)
                {
                    miny = headx[i, j].y;
                }
                if (maxx < headx[i, j].x)
                {
                    maxx = headx[i, j].x;
                }
                if (maxy < headx[i, j].y)
                {
                    maxy = headx[i, j].y;
                }
            }
            for (int j = 0; j < tailn; j++)
            {
                if (minx > tailx[i,j].x)
                {
                    minx = tailx[i, j].x;
                }
                if (miny > tailx[i,j].y)
                {
                    miny = tailx[i, j].y;
                }
                if (maxx < tailx[i, j].x)
                {
                    maxx = tailx[i, j].x;
                }
                if (maxy < tailx[i, j].y)
                {
                    maxy = tailx[i, j].y;
                }
            }
            if (spreadx < (maxx - minx))
            {
                spreadx = maxx - minx;
            }
            if (spready < (maxy - miny))
            {
                spready = maxy - miny;
            }

        }
        spriteSize = new Vector2(spreadx, spready);
        // A flat spread with spready 0 gives an infinite ratio, which takes the width branch.
        float ratio = (spriteSize.x / spriteSize.y);
        var camera = camera_obj.GetComponent<Camera>();


        aspectRatio = Convert.ToSingle(Screen.width) / Convert.ToSingle(Screen.height);
        orthographicSize = camera.orthographicSize;
        cameraHeight0 = orthographicSize * 2;
        cameraWidth0 = cameraHeight0 * aspectRatio;

        // Example: a spread of 10 by 4 on a 16:9 screen gives a ratio of 2.5, above 1.78. Width is
        // then 10 × 1.5 = 15 and height 15 / 1.78 ≈ 8.4.
        if (ratio > aspectRatio)
        {
            cameraWidth = spriteSize.x * DisplayScale;
            cameraHeight = cameraWidth / aspectRatio;
        }
        else
        {
            cameraHeight = spriteSize.y * DisplayScale;
            cameraWidth = cameraHeight * aspectRatio;
        }
        scale = cameraHeight / cameraHeight0;
        scale = 1.0f;
        for (int i = 0; i < nt; i++)
        {
            camera_pos[i].x = camera_pos[i].x*scale;
            camera_pos[i].y = camera_pos[i].y * scale;
        }

        // Holds the camera at the first position during playback until Free(0) is called.
        Free(1);
        // The viewport is in screen fractions: the whole screen. The orthographic size is half
        // the view's height.
        camera.rect = new Rect(0, 0, 1, 1);
        camera.orthographicSize = cameraHeight / 2;
        camera.transform.position = new Vector3(camera_pos[0].x, camera_pos[0].y, -10);
        for (int i = 0; i < nt; i++)
        {
            // Grid corners are the view rectangle around each camera position, with DisplayScale
            // applied to the half-size.
            grid1[i].x = camera_pos[i].x - (cameraWidth / 2.0f) * DisplayScale;
            grid1[i].y = camera_pos[i].y - (cameraHeight / 2.0f) * DisplayScale;
            grid1[i].z = 0 ;

            grid2[i].x = camera_pos[i].x + (cameraWidth / 2.0f) * DisplayScale;
            grid2[i].y = camera_pos[i].y + (cameraHeight / 2.0f) * DisplayScale;
            grid2[i].z = 0 ;

            origx[i].x = camera_pos[i].x;
            origx[i].y = camera_pos[i].y;
            origx[i].z = 0 ;

       }

        dt = dt0; //相机帧
        gridN = 8;
        // Eight cells span the scaled view height: a height of 8.4 with DisplayScale 1.5 gives
        // cells about 1.58 wide.
        gridD = cameraHeight * DisplayScale / gridN; //网格尺寸
        drawGrid.Init(gridD, origx[0], grid1[0], grid2[0]);
    }

    public void Free(int i)
    {
        iFree = i;
    }

    public void Color(int i)
    {
        iColor = i;
    }
    /// <summary>
    /// Rewinds to step 0 at the recorded speed and restarts the loop.
    /// </summary>
    public void SetTimeInit()
    {
        mt = 0;
        dt = dt0;
        StopDynamics();
        RunDynamics();
    }

    public void SetTime(int mt1)
    {
        mt = mt1;
        // Shows step mt1 at once; UpdatePos then advances mt, so the loop continues from mt1 + 1.
        UpdatePos();
    }
    /// <summary>
    /// A smaller dt plays faster; each call subtracts 0.01 s, and this stops once dt is at or below
    /// 0.02.
    /// </summary>
    public void Speedup()
    {
        if (dt > 0.02f)
        {
            dt -= 0.01f;
            RestartDynamics();
        }

    }
    public void Slowdown()
    {
        if (dt < 20f)
        {
            dt += 0.01f;
            RestartDynamics();
        }
    }
}
