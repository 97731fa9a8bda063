/*
 * Camera image effect that draws height-based fog as one full-screen pass. CheckResources builds
 * the material from fogShader, and OnRenderImage copies the image unchanged when that fails.
 * Otherwise it fills the material with corner rays, camera position, fog heights, camera
 * parameters and inverse view-projection, then draws a quad through CustomGraphicsBlit. Update
 * sets the fog colour and the background keywords every frame.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    [AddComponentMenu("Image Effects/Custom/Height Fog")]
    [ExecuteInEditMode]

    class HeightFog : PostEffectsBase
    {
        [Header("Fog Settings")]
        public float start = -1;
        public float end = 1;

        public bool affectBackground = true;

        [HideInInspector]
        public Shader fogShader = null;

        private Material fogMaterial = null;

        [SerializeField]
        private Color fogColor;

        [SerializeField]
        private Texture2D fogTexture;

        private Matrix4x4 viewToWorldMatrix;

        /// <summary>
        /// World-space corners of the near and far planes, recomputed on each render and used only
        /// for the gizmo spheres.
        /// </summary>
        private Vector3 orthographicTopLeftNear, orthographicBottomRightNear, orthographicTopRightNear, orthographicBottomLeftNear, orthographicTopLeftFar, orthographicBottomRightFar, orthographicTopRightFar, orthographicBottomLeftFar;


        public override bool CheckResources()
        {
            CheckSupport(true);

            fogMaterial = CheckShaderAndCreateMaterial(fogShader, fogMaterial);

            if (!isSupported) ReportAutoDisable();
            return isSupported;
        }

        [ImageEffectOpaque]
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (CheckResources() == false)
            {
                Graphics.Blit(source, destination);
                return;
            }

            Camera cam = this.GetComponent<Camera>();
            Transform camtr = cam.transform;
            float camNear = cam.nearClipPlane;
            float camFar = cam.farClipPlane;
            float camFov = cam.fieldOfView;
            float camAspect = cam.aspect;

            // Camera pitch in radians, sent as the fourth component of _CameraParams.
            float camEulerX = Mathf.Deg2Rad * camtr.localEulerAngles.x;
            // Stored as 1 or 0 so it can travel inside a float vector.
            float orthographic = cam.orthographic ? 1.0f : 0.0f;

            Matrix4x4 frustumCorners = Matrix4x4.identity;

            float fovWHalf = camFov * 0.5f;

            // Half-extents of the near plane: near times tan(half fov) gives the half-height, and
            // the aspect ratio turns it into the half-width. For example, fov 60, near 0.3 and
            // aspect 2 give about 0.173 and 0.346.
            Vector3 toRight = camtr.right * camNear * Mathf.Tan(fovWHalf * Mathf.Deg2Rad) * camAspect;
            Vector3 toTop = camtr.up * camNear * Mathf.Tan(fovWHalf * Mathf.Deg2Rad);

            Vector3 topLeft = (camtr.forward * camNear - toRight + toTop);
            // This scale stretches each corner ray to reach the far plane. The four rays are
            // symmetric about forward and share one length, so one scale serves all four.
            float camScale = topLeft.magnitude * camFar / camNear;

            topLeft.Normalize();
            topLeft *= camScale;

            Vector3 topRight = (camtr.forward * camNear + toRight + toTop);
            topRight.Normalize();
            topRight *= camScale;

            Vector3 bottomRight = (camtr.forward * camNear + toRight - toTop);
            bottomRight.Normalize();
            bottomRight *= camScale;

            Vector3 bottomLeft = (camtr.forward * camNear - toRight - toTop);
            bottomLeft.Normalize();
            bottomLeft *= camScale;


            orthographicTopLeftNear = cam.ViewportToWorldPoint(new Vector3(0, 1, camNear));
            orthographicBottomRightNear = cam.ViewportToWorldPoint(new Vector3(1, 0, camNear));
            orthographicTopRightNear = cam.ViewportToWorldPoint(new Vector3(1, 1, camNear));
            orthographicBottomLeftNear = cam.ViewportToWorldPoint(new Vector3(0, 0, camNear));

            orthographicTopLeftFar = cam.ViewportToWorldPoint(new Vector3(0, 1, camFar));
            orthographicBottomRightFar = cam.ViewportToWorldPoint(new Vector3(1, 0, camFar));
            orthographicTopRightFar = cam.ViewportToWorldPoint(new Vector3(1, 1, camFar));
            orthographicBottomLeftFar = cam.ViewportToWorldPoint(new Vector3(0, 0, camFar));




            // The rows are top-left, top-right, bottom-right, bottom-left, and each row's w is 0
            // from the Vector3 conversion.
            frustumCorners.SetRow(0, topLeft);
            frustumCorners.SetRow(1, topRight);
            frustumCorners.SetRow(2, bottomRight);
            frustumCorners.SetRow(3, bottomLeft);

            fogMaterial.SetMatrix("_FrustumCornersWS", frustumCorners);
          

            Matrix4x4 orthographicFrustumCornersNear = Matrix4x4.identity;
            Matrix4x4 orthographicFrustumCornersFar = Matrix4x4.identity;

            fogMaterial.SetMatrix("OrthograpicFrustrumCornersNearWS", orthographicFrustumCornersNear);
            fogMaterial.SetMatrix("OrthograpicFrustrumCornersFarWS", orthographicFrustumCornersFar);

            Vector3 cameraPosition = camtr.position;
            // Camera height above fog start. paramK is 1 at or below that height and 0 above it:
            // at y=3 with start -1, FdotC is 4 and paramK is 0.
            float FdotC = cameraPosition.y - start;
            float paramK = (FdotC <= 0.0f ? 1.0f : 0.0f);

            fogMaterial.SetVector("_CameraWS", cameraPosition);

            // Each keyword pair selects a shader variant; one is disabled before the other is
            // enabled, so only one of the pair is active.
            if (fogTexture)
            {
                fogMaterial.DisableKeyword("_FOGTEXTURE_OFF");
                fogMaterial.EnableKeyword("_FOGTEXTURE_ON");
                fogMaterial.SetTexture("_FogTex", fogTexture);
            }
            else
            {
                fogMaterial.DisableKeyword("_FOGTEXTURE_ON");
                fogMaterial.EnableKeyword("_FOGTEXTURE_OFF");
            }



            fogMaterial.SetVector("_HeightParams", new Vector4(start, FdotC, paramK, 0.0f));
            fogMaterial.SetVector("_SceneFogParams", new Vector4(start, end, 0.0f, 0.0f));
            fogMaterial.SetVector("_CameraParams", new Vector4(camNear, camFar, orthographic, camEulerX));

            // Maps clip-space positions back to world space.
            Matrix4x4 mat = (cam.projectionMatrix * cam.worldToCameraMatrix).inverse;
            fogMaterial.SetMatrix("_ViewProjectInverse", mat);

            int pass = 0;

            CustomGraphicsBlit(source, destination, fogMaterial, pass);
        }

        void OnDrawGizmos()
        {

            Gizmos.DrawSphere(orthographicTopLeftNear, 0.1f);
            Gizmos.DrawSphere(orthographicBottomRightNear, 0.1f);
            Gizmos.DrawSphere(orthographicTopRightNear, 0.1f);
            Gizmos.DrawSphere(orthographicBottomLeftNear, 0.1f);
            Gizmos.DrawSphere(orthographicTopLeftFar, 0.1f);
            Gizmos.DrawSphere(orthographicBottomRightFar, 0.1f);
            Gizmos.DrawSphere(orthographicTopRightFar, 0.1f);
            Gizmos.DrawSphere(orthographicBottomLeftFar, 0.1f);

        }

        /// <summary>
        /// Writes RenderSettings.fogColor every frame, so it replaces any other fog colour while
        /// this component is active.
        /// </summary>
        void Update()
        {
            RenderSettings.fogColor = fogColor;
            if (affectBackground)
            {
                fogMaterial.DisableKeyword("_BACKGROUND_OFF");
                fogMaterial.EnableKeyword("_BACKGROUND_ON");
            }
            else
            {
                fogMaterial.DisableKeyword("_BACKGROUND_ON");
                fogMaterial.EnableKeyword("_BACKGROUND_OFF");
            }




        }


        /// <summary>
        /// Sets dest as the render target and binds source as _MainTex, then draws a quad across
        /// the whole 0..1 orthographic target with one material pass.
        /// </summary>
        static void CustomGraphicsBlit(RenderTexture source, RenderTexture dest, Material fxMaterial, int passNr)
        {
            RenderTexture.active = dest;

            fxMaterial.SetTexture("_MainTex", source);

            // Push and Pop keep the caller's GL matrices intact around the ortho setup.
            GL.PushMatrix();
            GL.LoadOrtho(); // Note: z value of vertices don't make a difference because we are using ortho projection

            fxMaterial.SetPass(passNr);

            GL.Begin(GL.QUADS);

            // UVs equal each vertex's screen position, so the source maps one-to-one onto the
            // target.
            GL.MultiTexCoord2(0, 0.0f, 0.0f);
            GL.Vertex3(0.0f, 0.0f, 3.0f); // BL

            GL.MultiTexCoord2(0, 1.0f, 0.0f);
            GL.Vertex3(1.0f, 0.0f, 2.0f); // BR

            GL.MultiTexCoord2(0, 1.0f, 1.0f);
            GL.Vertex3(1.0f, 1.0f, 1.0f); // TR

            GL.MultiTexCoord2(0, 0.0f, 1.0f);
            GL.Vertex3(0.0f, 1.0f, 0.0f); // TL

            GL.End();
            GL.PopMatrix();
        }
    }
}
