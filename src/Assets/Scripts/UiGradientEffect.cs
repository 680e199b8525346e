/*
 * Recolours a UI graphic's vertices with a two-colour gradient along one axis. ModifyMesh finds
 * the smallest and largest vertex coordinate on the chosen axis and turns each vertex's coordinate
 * into a 0-to-1 fraction of that span. It then blends the two colours by that fraction. Offset
 * shifts the fraction only in the horizontal mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    [AddComponentMenu("UI/Effects/Gradient")]
    public class UiGradientEffect : BaseMeshEffect
    {
        public enum Type
        {
            Vertical,
            Horizontal
        }

        [SerializeField] public Type GradientType;

        [SerializeField] [Range(-1.5f, 1.5f)] public float Offset;

        [SerializeField] private Color32 _startColor = Color.white;

        [SerializeField] private Color32 _endColor = Color.black;

        /// <summary>
        /// Marks the vertices dirty, so changes that animations make to the gradient fields rebuild
        /// the mesh and run ModifyMesh again.
        /// </summary>
        protected override void OnDidApplyAnimationProperties()
        {
            base.OnDidApplyAnimationProperties();

            graphic.SetVerticesDirty();
        }

        public override void ModifyMesh(VertexHelper helper)
        {
            // Skips inactive effects and empty meshes, since the min/max scans below read vertex 0
            // and need at least one vertex.
            if (!IsActive() || helper.currentVertCount == 0)
            {
                return;
            }

            var vertexes = new List<UIVertex>();
            helper.GetUIVertexStream(vertexes);

            switch (GradientType)
            {
                case Type.Vertical:
                {
                    // The bounds come from the triangle stream while the recolouring loop walks
                    // the vertex list; both hold the same positions.
                    var min = vertexes[0].position.y;
                    var max = vertexes[0].position.y;

                    for (int i = 1; i < vertexes.Count; i++)
                    {
                        var y = vertexes[i].position.y;
                        if (y > max)
                            max = y;
                        else if (y < min)
                            min = y;
                    }

                    var range = max - min;

                    var vertex = new UIVertex();

                    for (int i = 0; i < helper.currentVertCount; i++)
                    {
                        helper.PopulateUIVertex(ref vertex, i);
                        // Lerps from end to start, so the lowest vertex gets _endColor and the
                        // highest gets _startColor. With min 0 and max 100, a vertex at 25 is a
                        // quarter of the way toward _startColor.
                        vertex.color = Color32.Lerp(_endColor, _startColor, (vertex.position.y - min)/(range));
                        helper.SetUIVertex(vertex, i);
                    }
                }
                    break;
                case Type.Horizontal:
                {
                    var min = vertexes[0].position.x;
                    var max = vertexes[0].position.x;

                    for (var i = 1; i < vertexes.Count; i++)
                    {
                        var x = vertexes[i].position.x;
                        if (x > max)
                            max = x;
                        else if (x < min)
                            min = x;
                    }

                    var inverseRange = 1f/(max - min);
                    var vertex = new UIVertex();

                    for (var i = 0; i < helper.currentVertCount; i++)
                    {
                        helper.PopulateUIVertex(ref vertex, i);
                        // The left edge gets _startColor and the right edge _endColor, with Offset
                        // subtracted from the fraction. Color32.Lerp clamps to 0..1, so with
                        // Offset 0.5 a vertex 75% across uses 0.25 and the whole left half takes
                        // _startColor.
                        vertex.color = Color32.Lerp(
                            // Offset the shadows gradient's lighter tone to match the vertical patch's shadow slant
                            _startColor, _endColor, ((vertex.position.x - min)*inverseRange) - Offset);
                        helper.SetUIVertex(vertex, i);
                    }
                }
                    break;
            }
        }
    }
}
