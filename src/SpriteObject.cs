/*
 * Builds three quad meshes for a square sprite of fixed pixel size. One mesh is never flipped, one
 * can mirror its texture on either axis, and one can also change its size and texture offset so
 * the texture tiles across a larger or smaller quad. All three are filled from the same four-entry
 * vertex, UV and index arrays. Each Set or Calc step rewrites those shared arrays and then assigns
 * them to one mesh, so the next step overwrites what the last one left. SetupMesh writes UVs, then
 * triangles, then vertex positions for all three.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteObject
{
    public Mesh MeshNone;
    public Mesh MeshBasic;
    public Mesh MeshExtended;
    public float ExtendedDrawWidth;
    public float ExtendedDrawHeight;
    /// <summary>
    /// Texture offset for MeshExtended. SetUVsMeshExtended reduces values above fixedSize by whole
    /// multiples of it and writes the result back here.
    /// </summary>
    public float ExtendedUVX;
    public float ExtendedUVY;
    public bool ExtendedFlipX;
    public bool ExtendedFlipY;
    public bool BasicFlipX;
    public bool BasicFlipY;
    public int fixedSize;
    public int fixedHalfSize;
    
    /// <summary>
    /// Scratch arrays shared by all three meshes. Unity's mesh setters copy them, so rewriting them
    /// later changes a mesh only when it is assigned again.
    /// </summary>
    protected Vector3[] vertices = new Vector3[4];
    protected Vector2[] uvs = new Vector2[4];
    protected int[] faces = new int[6];
 
    public SpriteObject( int FixedSize, int FixedHalfSize )
    {
        fixedSize = FixedSize;
        fixedHalfSize = FixedHalfSize;
        // With the draw size equal to fixedSize, the extended mesh starts with a UV scale of 1.
        ExtendedDrawWidth = fixedSize;
        ExtendedDrawHeight = fixedSize;

        MeshNone = new Mesh();
        MeshNone.Clear();
        MeshNone.vertices = vertices;
        MeshNone.uv = uvs;
        // Normals stay zero vectors, since nothing in this code recalculates them.
        MeshNone.normals = new Vector3[4];
        MeshNone.triangles = faces;

        MeshBasic = new Mesh();
        MeshBasic.Clear();
        MeshBasic.vertices = vertices;
        MeshBasic.uv = uvs;
        MeshBasic.normals = new Vector3[4];
        MeshBasic.triangles = faces;

        MeshExtended = new Mesh();
        MeshExtended.Clear();
        MeshExtended.vertices = vertices;
        MeshExtended.uv = uvs;
        MeshExtended.normals = new Vector3[4];
        MeshExtended.triangles = faces;

        // The shared arrays are still all zero at this point, so SetupMesh must run before the
        // meshes hold a usable quad.
        SetupMesh();
    }

    public static List<SpriteObject> AllSpriteObjects = new List<SpriteObject>();
 
    public void SetupMesh()
    {
        SetUVsMeshNone();
        SetUVsMeshBasic();
        SetUVsMeshExtended();

        // Two triangles over the corners 0 top-left, 1 bottom-left, 2 bottom-right and 3
        // top-right: 0-3-1 and 3-2-1.
        faces[0] = 0;
        faces[1] = 3;
        faces[2] = 1;
        faces[3] = 3;
        faces[4] = 2;
        faces[5] = 1;
        MeshNone.triangles = faces;
        MeshNone.Optimize();
        MeshBasic.triangles = faces;
        MeshBasic.Optimize();
        MeshExtended.triangles = faces;
        MeshExtended.Optimize();

        // Positions come last. The extended step runs last, so afterwards the shared arrays hold
        // the extended mesh's values.
        CalcSizeMeshNone();
        CalcSizeMeshBasic();
        CalcSizeMeshExtended();
    }

    public void SetUVsMeshNone()
    {
        int vert0 = 0;
        int vert1 = 1;
        int vert2 = 2;
        int vert3 = 3;

        int UV0 = 0;
        int UV1 = 1;
        int UV2 = 2;
        int UV3 = 3;

        // Unflipped mapping: left corners get u 0, right corners u 1, top corners v 1 and bottom
        // corners v 0.
        uvs[vert0].x = 0;
        uvs[UV0].y = 1;

        uvs[vert1].x = 0;
        uvs[UV1].y = 0;

        uvs[vert2].x = 1;
        uvs[UV2].y = 0;

        uvs[vert3].x = 1;
        uvs[UV3].y = 1;

        MeshNone.uv = uvs;
    }
 
    public void CalcSizeMeshNone()
    {
        float w = fixedSize;
        float h = fixedSize;

        // A square quad of side fixedSize in the z=0 plane, with its origin at the bottom-left
        // corner.
        vertices[0].x = 0;
        vertices[0].y = h;
        vertices[0].z = 0;
        vertices[1].x = 0;
        vertices[1].y = 0;
        vertices[1].z = 0;
        vertices[2].x = w;
        vertices[2].y = 0;
        vertices[2].z = 0;
        vertices[3].x = w;
        vertices[3].y = h;
        vertices[3].z = 0;
 
        MeshNone.vertices = vertices;
        // Bounds must be recomputed after the positions change, or the mesh keeps its old extent.
        MeshNone.RecalculateBounds();
    }

    public void SetUVsMeshBasic()
    {
        // With BasicFlipX the u values of corners 0,1 and 2,3 swap, mirroring the texture left to
        // right. BasicFlipY swaps v the same way, mirroring it top to bottom. Every entry is still
        // written once, so no value left by another mesh survives.
        int vert0 = BasicFlipX ? 2 : 0;
        int vert1 = BasicFlipX ? 3 : 1;
        int vert2 = BasicFlipX ? 0 : 2;
        int vert3 = BasicFlipX ? 1 : 3;

        int UV0 = BasicFlipY ? 2 : 0;
        int UV1 = BasicFlipY ? 3 : 1;
        int UV2 = BasicFlipY ? 0 : 2;
        int UV3 = BasicFlipY ? 1 : 3;

        uvs[vert0].x = 0;
        uvs[UV0].y = 1;

        uvs[vert1].x = 0;
        uvs[UV1].y = 0;

        uvs[vert2].x = 1;
        uvs[UV2].y = 0;

        uvs[vert3].x = 1;
        uvs[UV3].y = 1;

        MeshBasic.uv = uvs;
    }
 
    public void CalcSizeMeshBasic()
    {
        float w = fixedSize;
        float h = fixedSize;

        vertices[0].x = 0;
        vertices[0].y = h;
        vertices[0].z = 0;
        vertices[1].x = 0;
        vertices[1].y = 0;
        vertices[1].z = 0;
        vertices[2].x = w;
        vertices[2].y = 0;
        vertices[2].z = 0;
        vertices[3].x = w;
        vertices[3].y = h;
        vertices[3].z = 0;

        MeshBasic.vertices = vertices;
        MeshBasic.RecalculateBounds();
    }

    public void SetUVsMeshExtended()
    {
        float WidthMultiFactor = 1f;
        float HeightMultiFactor = 1f;

        // The UV scale is draw size over sprite size. For example, fixedSize 64 and width 128 give
        // 2, so u spans two texture widths.
        if( this.ExtendedDrawWidth != this.fixedSize )
        {
            WidthMultiFactor = this.ExtendedDrawWidth / this.fixedSize;
        }
        if( this.ExtendedDrawHeight != this.fixedSize )
        {
            HeightMultiFactor = this.ExtendedDrawHeight / this.fixedSize;
        }

        // Offsets above fixedSize drop in steps of fixedSize, so 150 becomes 86 and then 22. An
        // offset equal to fixedSize is kept and handled below, and negative offsets are left as
        // they are.
        while( this.ExtendedUVX > this.fixedSize )
        {
            this.ExtendedUVX -= this.fixedSize;
        }
        while( this.ExtendedUVY > this.fixedSize )
        {
            this.ExtendedUVY -= this.fixedSize;
        }
        float WidthUVShift = 0;
        float HeightUVShift = 0;
        // The u shift is the complement of the offset as a fraction: an offset of 16 with
        // fixedSize 64 gives (64-16)/64 = 0.75. An offset of exactly fixedSize gives 1.
        if( this.ExtendedUVX != 0 )
        {
            if( this.ExtendedUVX == this.fixedSize )
                WidthUVShift = 1;
            else
                WidthUVShift = ( this.fixedSize - this.ExtendedUVX ) / this.fixedSize;
        }
        // Unlike u, the v shift is the offset fraction itself: 16 of 64 gives 0.25.
        if( this.ExtendedUVY != 0 )
        {
            if( this.ExtendedUVY == this.fixedSize )
                HeightUVShift = 1;
            else
                HeightUVShift = this.ExtendedUVY / this.fixedSize;
        }

        // Adding the shift moves the far edge along with the near one. With width 128, fixedSize
        // 64 and an x offset of 16, u runs from 0.75 to 2.75.
        WidthMultiFactor += WidthUVShift;
        HeightMultiFactor += HeightUVShift;

        // The flips swap which corners get the near and the far coordinate, as in SetUVsMeshBasic.
        int vert0 = ExtendedFlipX ? 2 : 0;
        int vert1 = ExtendedFlipX ? 3 : 1;
        int vert2 = ExtendedFlipX ? 0 : 2;
        int vert3 = ExtendedFlipX ? 1 : 3;

        int UV0 = ExtendedFlipY ? 2 : 0;
        int UV1 = ExtendedFlipY ? 3 : 1;
        int UV2 = ExtendedFlipY ? 0 : 2;
        int UV3 = ExtendedFlipY ? 1 : 3;

        uvs[vert0].x = WidthUVShift;
        uvs[UV0].y = HeightMultiFactor;
        uvs[vert1].x = WidthUVShift;
        uvs[UV1].y = HeightUVShift;

        uvs[vert2].x = WidthMultiFactor;
        uvs[UV2].y = HeightUVShift;

        uvs[vert3].x = WidthMultiFactor;
        uvs[UV3].y = HeightMultiFactor;
        
        MeshExtended.uv = uvs;
    }
 
    public void CalcSizeMeshExtended()
    {
        // The extended quad takes its size from the draw width and height rather than fixedSize,
        // so it matches the UV scale set in SetUVsMeshExtended.
        float w = ExtendedDrawWidth;
        float h = ExtendedDrawHeight;

        vertices[0].x = 0;
        vertices[0].y = h;
        vertices[0].z = 0;
        vertices[1].x = 0;
        vertices[1].y = 0;
        vertices[1].z = 0;
        vertices[2].x = w;
        vertices[2].y = 0;
        vertices[2].z = 0;
        vertices[3].x = w;
        vertices[3].y = h;
        vertices[3].z = 0;
 
        MeshExtended.vertices = vertices;
        MeshExtended.RecalculateBounds();
    }


}
