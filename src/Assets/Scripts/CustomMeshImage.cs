/*
 * An Image that replaces its generated UI geometry with the triangles, vertex positions and first
 * UV channel of an assigned Mesh, each vertex tinted with the Image colour. The base quad is built
 * and then cleared before the mesh is streamed in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Assets.Scripts
{
    public class CustomMeshImage : Image
    {
        public Mesh CustomMesh;
        public float ScaleFactor;

        protected override void OnPopulateMesh(VertexHelper helper)
        {
            base.OnPopulateMesh(helper);

            List<int> triangles = new List<int>();

            // CustomMesh must be assigned; only submesh 0's indices are used.
            int[] indecies = CustomMesh.GetIndices(0);

            foreach (int vert in indecies)
            {
                triangles.Add(vert);
            }

            List<UIVertex> verticies = new List<UIVertex>();
            for (int i = 0; i < CustomMesh.vertexCount; i++)
            {
                UIVertex temp = new UIVertex();
                temp.position = CustomMesh.vertices[i];
                temp.uv0 = CustomMesh.uv[i];
                temp.color = color;
                verticies.Add(temp);
            }

            // Removes the base Image quad so only the custom mesh remains.
            helper.Clear();

            helper.AddUIVertexStream(verticies, triangles);

            UIVertex vertex = new UIVertex();

            for (int i = 0; i < helper.currentVertCount; i++)
            {
                helper.PopulateUIVertex(ref vertex, i);
                vertex.position = CustomMesh.vertices[i];
                vertex.color = color;
                vertex.uv0 = CustomMesh.uv[i];
                helper.SetUIVertex(vertex, i);
            }
        }
    }
}
