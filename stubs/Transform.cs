// Stand-in for UnityEngine's Transform: hierarchy, local and world position and rotation (no scale).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform par;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = Quaternion.Normalize(value); }

        /// <summary>
        /// World position applies only the parents' rotation and position; Unity also applies the
        /// parents' scale, which this stub has none of.
        /// </summary>
        public Vector3 position
        {
            get => par is null ? lp : par.rotation * lp + par.position;
            set => lp = par is null ? value : Quaternion.Inverse(par.rotation) * (value - par.position);
        }

        public Quaternion rotation
        {
            get => par is null ? lr : par.rotation * lr;
            set => localRotation = par is null ? value : Quaternion.Inverse(par.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        public Transform parent { get => par; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p)
        {
            Vector3 wp = position;
            Quaternion wr = rotation;
            Link(p);
            position = wp;
            rotation = wr;
            Engine.Refresh(go);
        }

        internal void Link(Transform p)
        {
            par?.children.Remove(this);
            par = p;
            p?.children.Add(this);
        }
    }
}
