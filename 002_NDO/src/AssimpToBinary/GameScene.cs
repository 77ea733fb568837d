using System;
using System.Collections.Generic;

namespace DataLib
{
    /// <summary>
    /// A scene in the binary format named by format: its models with their meshes.
    /// </summary>
    [Serializable]
    public class GameScene
    {
        public string format;
        public List<Model> models;
    }

    /// <summary>
    /// One node of the imported scene: its world placement and its meshes.
    /// </summary>
    [Serializable]
    public class Model
    {
        public string name;
        public Vector3C position;
        public QuaternionC rotation;
        public Vector3C scale;
        public List<Geometry> geometry;
    }

    /// <summary>
    /// One triangle mesh; triangles holds three vertex indices per triangle.
    /// </summary>
    [Serializable]
    public class Geometry
    {
        public List<Vector3C> normals;
        public List<Vector2C> uvs;
        public List<Vector3C> vertices;
        public int[] triangles;
    }

    [Serializable]
    public struct Vector3C
    {
        public float x, y, z;

        public Vector3C(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    [Serializable]
    public struct Vector2C
    {
        public float x, y;

        public Vector2C(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    [Serializable]
    public struct QuaternionC
    {
        public float x, y, z, w;

        public QuaternionC(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }
}
