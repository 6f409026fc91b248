/*
 * Draws a grey square grid with immediate-mode GL lines. Init turns a cell size, a centre and two
 * corners into the end points of every horizontal and vertical line. RenderLines draws them after
 * each camera render and in the Scene view, and draws nothing until Init has run.
 */
using System;
using UnityEngine;

public class DrawGrid : MonoBehaviour
{

    public Material material;
    private Color colors0;

    private Vector3[] pointsRow1;
    private Vector3[] pointsRow2;
    private Vector3[] pointsCol1;
    private Vector3[] pointsCol2;

    /// <summary>
    /// Unity calls this only for scripts on a camera's object.
    /// </summary>
    private void OnPostRender()
    {
        RenderLines();
    }

    private void OnDrawGizmos()
    {
        RenderLines();
    }
    public void Init(float gridD, Vector3 origin0, Vector3 grid1,Vector3 grid2)
    {
        //颜色初始化
        colors0 = new Color(0.5f, 0.5f, 0.5f);

        //原点坐标:origin0
        //grid1左下角坐标

        //原点到左下角边界x轴上的个数
        int bound1x = (int)Math.Floor((grid2.x - grid1.x) / 2.0f / gridD);
        // Half the grid's width in whole cells, then made four times larger: a width of 18 with
        // gridD 1.5 gives 6, then 24.
        int bound1y = (int)Math.Floor((grid2.y - grid1.y) / 2.0f / gridD);
        //防止网格占满，范围扩大4倍
        bound1x*=4;
        bound1y*=4;

        //点总个数
        int width1 = bound1x * 2 + 1;
        int width2 = bound1y * 2 + 1;
        pointsRow1 = new Vector3[width2];
        pointsRow2 = new Vector3[width2];
        pointsCol1 = new Vector3[width1];
        pointsCol2 = new Vector3[width1];

        //左下角坐标
        float xleft1 = origin0.x - gridD * bound1x;
        float yleft1 = origin0.y - gridD * bound1y;

        //右上角坐标
        float xright2 = origin0.x + gridD * bound1x;
        float yright2 = origin0.y + gridD * bound1y;
        for (int i = 0; i < pointsRow1.Length; i++)
        {
            pointsRow1[i].x = xleft1;
            pointsRow1[i].y = yleft1 + i * gridD;
            pointsRow1[i].z = 0;

            pointsRow2[i].x = xright2;
            pointsRow2[i].y = pointsRow1[i].y;
            pointsRow2[i].z = 0;
        }
        for (int i = 0; i < pointsCol1.Length; i++)
        {
            pointsCol1[i].x = xleft1 + i * gridD;
            pointsCol1[i].y = yleft1;
            pointsCol1[i].z = 0;

            pointsCol2[i].x = pointsCol1[i].x;
            pointsCol2[i].y = yright2;
            pointsCol2[i].z = 0;
        }
    }

    public void RenderLines()
    {
        //验证
        if (!ValidateInput())
        {
            return;
        }

        // Sets the material's first pass as the shader for the GL lines that follow.
        material.SetPass(0);
        GL.Begin(GL.LINES);

        for (int i = 0; i < pointsRow1.Length; i++)
        {
            GL.Color(colors0);
            GL.Vertex(pointsRow1[i]);

            GL.Color(colors0);
            GL.Vertex(pointsRow2[i]);
        }
        for (int i = 0; i < pointsCol1.Length; i++)
        {
            GL.Color(colors0);
            GL.Vertex(pointsCol1[i]);

            GL.Color(colors0);
            GL.Vertex(pointsCol2[i]);
        }
        GL.End();
    }

    /// <summary>
    /// False until Init has filled all four arrays.
    /// </summary>
    private bool ValidateInput()
    {
        if (pointsRow1 == null
            || pointsRow2 == null
            || pointsCol1 == null
            || pointsCol2 == null
            )
        {
            return false;
        }
        return true;
    }


}
