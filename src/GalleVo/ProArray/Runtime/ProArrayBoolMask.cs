/*
 * Removes or hides array entities by testing each one's position against a target mesh, and draws
 * that mesh as a wire gizmo. Update also runs in edit mode and asks the ProArrayHandler on the
 * same GameObject to refresh whenever the target transform changes. OnProArrayPostProcessing
 * receives a handler and culls the entities under its target transform, in the editor only.
 */
using GalleVo.ProArray.Runtime;
using JetBrains.Annotations;
using UnityEngine;

namespace GalleVo.ProArray.Runtime
{
    [ExecuteInEditMode]
    public class ProArrayBoolMask : MonoBehaviour
    {
        private ProArrayHandler _handlerRef;
        public BoolOperation Operation;
        public enum BoolOperation
        {
            Difference,
            Intersect
        }
        public bool DeactiveObject = true;
        public GameObject TargetObject;

        private void OnDrawGizmos()
        {
            if (TargetObject)
            {
                var meshFilter = TargetObject.GetComponent<MeshFilter>();
                if (meshFilter && meshFilter.sharedMesh)
                {
                    Gizmos.DrawWireMesh(meshFilter.sharedMesh, TargetObject.transform.position,
                        TargetObject.transform.rotation, TargetObject.transform.localScale);
                }
            }
        }

        private void Start()
        {
            // Without a ProArrayHandler on this GameObject, Update never requests a refresh.
            _handlerRef = GetComponent<ProArrayHandler>();
        }

        private void Update()
        {
            if (TargetObject && TargetObject.transform.hasChanged && _handlerRef)
            {
                _handlerRef.UpdateArrayObjectProperty();
                // Clearing the flag after the refresh means one refresh per move instead of one
                // per frame.
                TargetObject.transform.hasChanged = false;
            }
        }

        [UsedImplicitly]
        private void OnProArrayPostProcessing(ProArrayHandler handler)
        {
            if (!enabled) return;
            if (!TargetObject) return;
            if (!Application.isEditor) return;

            var target = handler.GetTargetTransform();

            // Passing true includes inactive entities, so ones hidden by an earlier pass are found
            // again.
            var entities = target.GetComponentsInChildren<ProArrayEntity>(true);

            foreach (var entity in entities)
            {
                // GetComponentsInChildren also returns a component on the target itself; that one
                // is skipped.
                if (target == entity.transform) continue;
                if (entity.GetComponent<ProArrayIgnore>()) continue;

                var meshFilter = TargetObject.GetComponent<MeshFilter>();
                if (meshFilter != null)
                {

                    if (CheckForBoolPoint(meshFilter, entity.transform))
                    {
                        if (DeactiveObject)
                        {
                            entity.gameObject.SetActive(false);
                        }
                        else
                        {
                            // DestroyImmediate is used because Destroy is not allowed outside play
                            // mode.
                            DestroyImmediate(entity.gameObject);
                        }
                    }
                }

            }
        }

        private bool CheckForBoolPoint(MeshFilter meshFilter, Transform mTransform)
        {
            var boolTest = false;

            switch (Operation)
            {
                case BoolOperation.Difference:
                    // The entity position is moved into the target's local space, where the mesh
                    // vertices live. Difference culls points inside the mesh, and Intersect culls
                    // points outside it.
                    boolTest = meshFilter.sharedMesh.IsPointInside(TargetObject.transform.InverseTransformPoint(mTransform.position));
                    break;
                case BoolOperation.Intersect:
                    boolTest = !meshFilter.sharedMesh.IsPointInside(TargetObject.transform.InverseTransformPoint(mTransform.position));
                    break;
            }
            return boolTest;
        }
    }
}
