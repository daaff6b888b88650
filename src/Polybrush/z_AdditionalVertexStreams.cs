/*
 * Runs in edit mode as well as play mode, pushing the stored mesh into the renderer's
 * additionalVertexStreams on Start and on each SetAdditionalVertexStreamsMesh call, with the
 * renderer looked up lazily.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Polybrush
{
    [ExecuteInEditMode]
    public class z_AdditionalVertexStreams : MonoBehaviour
    {
        public Mesh m_AdditionalVertexStreamMesh;

        MeshRenderer _meshRenderer;

        MeshRenderer meshRenderer
        {
            get
            {
                if (_meshRenderer == null)
                {
                    _meshRenderer = gameObject.GetComponent<MeshRenderer>();
                }
                return _meshRenderer;
            }
        }

        void Start()
        {
            SetAdditionalVertexStreamsMesh(m_AdditionalVertexStreamMesh);
        }

        public void SetAdditionalVertexStreamsMesh(Mesh mesh)
        {
            // Stored as well so that the next Start applies the same mesh again.
            m_AdditionalVertexStreamMesh = mesh;
            meshRenderer.additionalVertexStreams = mesh;
        }
    }
}
