/*
 * Queues image draws in a static pool of reusable entries and hands them to Unity's
 * Graphics.DrawMesh in sorted order. A caller takes an entry with GetNextFree and fills it with
 * one of three setters. Each setter chains to the simpler one and then overrides the UV mode.
 * SortToOptimize copies the used entries, sorts them by shader type and then image ID, and submits
 * each one. ResetUsage rewinds the counter so the next round reuses the same objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmevel.Universal
{
    /// <summary>
    /// One queued image draw; the queue is sorted so draws of the same material follow each other, then handed to
    /// the engine
    /// </summary>
    public class DelayedRenderer
    {
        private static readonly List<DelayedRenderer> pool = new List<DelayedRenderer>();
        private static int usedCount;

        private int imageID;
        private Texture texture;
        private ShaderType shaderType;
        private Material material;
        private Matrix4x4 matrix;
        private SpriteObject sprite;
        private Color diffuseColor;
        private UVUseType uvUseType;
        private bool flipX, flipY;
        private int drawWidth, drawHeight, uvX, uvY;

        public static DelayedRenderer GetNextFree()
        {
            if (usedCount == pool.Count)
                pool.Add(new DelayedRenderer());
            return pool[usedCount++];
        }

        public static void ResetUsage()
        {
            usedCount = 0;
        }

        public static void SortToOptimize()
        {
            // GetRange copies only the used prefix into a new list, so sorting it leaves the
            // pool's own order, and with it GetNextFree's reuse order, unchanged.
            List<DelayedRenderer> used = pool.GetRange(0, usedCount);
            // Shader type decides first, and the image ID only breaks ties: (shader 1, image 9)
            // comes before (shader 2, image 3). List.Sort is not stable, so entries equal on both
            // keys may come out in either order.
            used.Sort((a, b) => a.shaderType != b.shaderType ? a.shaderType.CompareTo(b.shaderType) : a.imageID.CompareTo(b.imageID));
            foreach (DelayedRenderer draw in used)
                draw.Submit();
        }

        public void SetUVUseTypeNone(int ImageID, Texture Texture, ShaderType ShaderType, Material Material, Matrix4x4 Matrix, SpriteObject Sprite, Color DiffuseColor)
        {
            this.imageID = ImageID;
            this.texture = Texture;
            this.shaderType = ShaderType;
            this.material = Material;
            this.matrix = Matrix;
            this.sprite = Sprite;
            this.diffuseColor = DiffuseColor;
            this.uvUseType = UVUseType.None;
        }

        public void SetUVUseTypeBasic(int ImageID, Texture Texture, ShaderType ShaderType, Material Material, Matrix4x4 Matrix, SpriteObject Sprite, Color DiffuseColor, bool FlipX, bool FlipY)
        {
            // Fills the common fields first and then replaces the None mode with Basic; reversing
            // these two steps would leave the mode at None.
            SetUVUseTypeNone(ImageID, Texture, ShaderType, Material, Matrix, Sprite, DiffuseColor);
            this.uvUseType = UVUseType.Basic;
            this.flipX = FlipX;
            this.flipY = FlipY;
        }

        public void SetUVUseTypeExtended(int ImageID, Texture Texture, ShaderType ShaderType, Material Material, Matrix4x4 Matrix, SpriteObject Sprite, Color DiffuseColor, bool FlipX, bool FlipY, int DrawWidth, int DrawHeight, int UVX, int UVY)
        {
            // Same chaining one level further: Basic sets the flips, and the mode is then raised
            // to ExtendedTiled.
            SetUVUseTypeBasic(ImageID, Texture, ShaderType, Material, Matrix, Sprite, DiffuseColor, FlipX, FlipY);
            this.uvUseType = UVUseType.ExtendedTiled;
            this.drawWidth = DrawWidth;
            this.drawHeight = DrawHeight;
            this.uvX = UVX;
            this.uvY = UVY;
        }

        /// <summary>
        /// Writes this entry's UV settings onto its SpriteObject just before drawing, because the
        /// same sprite object can be referenced by several queued entries with different flips or
        /// tiling. In the None mode the sprite's MeshNone is used untouched.
        /// </summary>
        private void Submit()
        {
            Mesh mesh = this.sprite.MeshNone;
            if (this.uvUseType == UVUseType.Basic)
            {
                this.sprite.BasicFlipX = this.flipX;
                this.sprite.BasicFlipY = this.flipY;
                this.sprite.SetUVsMeshBasic();
                mesh = this.sprite.MeshBasic;
            }
            else if (this.uvUseType == UVUseType.ExtendedTiled)
            {
                this.sprite.ExtendedFlipX = this.flipX;
                this.sprite.ExtendedFlipY = this.flipY;
                this.sprite.ExtendedDrawWidth = this.drawWidth;
                this.sprite.ExtendedDrawHeight = this.drawHeight;
                this.sprite.ExtendedUVX = this.uvX;
                this.sprite.ExtendedUVY = this.uvY;
                this.sprite.SetUVsMeshExtended();
                // Both recalculations read the Extended values set just above, so they have to
                // come after them.
                this.sprite.CalcSizeMeshExtended();
                mesh = this.sprite.MeshExtended;
            }
            // The material is shared state too, so its texture and color are set for each entry
            // right before its draw call on layer 0.
            this.material.mainTexture = this.texture;
            this.material.color = this.diffuseColor;
            Graphics.DrawMesh(mesh, this.matrix, this.material, 0);
        }
    }
}
