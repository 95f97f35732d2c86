using UnityEngine;

namespace SoldeRel.EncryptedSave
{
    /// <summary>
    /// Object to wrap primitive types for secure encrypted saving.
    /// </summary>
    [System.Serializable]
    public class ES_Data<T>
    {
        /// <summary>
        /// Data to be wrapped.
        /// </summary>
        public T SaveData;

        /// <summary>
        /// Creates an empty ES_Data object.
        /// </summary>
        public ES_Data() { }

        /// <summary>
        /// Creates an ES_Data object from data of type T.
        /// </summary>
        public ES_Data(T Data)
        {
            // For a reference type T the wrapper holds the same instance as the caller, so later
            // changes to it show up here.
            this.SaveData = Data;
        }
    }

    /// <summary>
    /// Holds position, rotation, and scale data from a Transform component.
    /// </summary>
    [System.Serializable]
    public class ES_TransformData
    {
        /// <summary>
        /// Position of the object.
        /// </summary>
        public Vector3 localPosition;

        /// <summary>
        /// Rotation of the object.
        /// </summary>
        public Quaternion localRotation;

        /// <summary>
        /// Scale of the object.
        /// </summary>
        public Vector3 localScale;

        /// <summary>
        /// Instances nothing.
        /// </summary>
        public ES_TransformData() { }

        /// <summary>
        /// Creates a new ES_TransformData from the given Transform.
        /// </summary>
        public ES_TransformData(Transform Data)
        {
            // Only local values are copied, so restoring gives the same placement only under the
            // same parent.
            this.localPosition = Data.localPosition;
            this.localRotation = Data.localRotation;
            this.localScale = Data.localScale;
        }
    }

    /// <summary>
    /// Holds position, rotation, and scale data from a RectTransform component.
    /// </summary>
    [System.Serializable]
    public class ES_RectTransformData
    {
        /// <summary>
        /// Position of the object.
        /// </summary>
        public Vector2 anchoredPosition;

        /// <summary>
        /// Rotation of the object.
        /// </summary>
        public Vector3 eulerAngles;

        /// <summary>
        /// Size of the object.
        /// </summary>
        public Vector2 sizeDelta;

        /// <summary>
        /// Instances nothing.
        /// </summary>
        public ES_RectTransformData() { }

        /// <summary>
        /// Creates a new ES_RectTransformData from the given RectTransform.
        /// </summary>
        public ES_RectTransformData(RectTransform Data)
        {
            // anchoredPosition and sizeDelta are relative to the parent and anchors. eulerAngles
            // is the world-space rotation, so the restored result depends on the parent's
            // rotation.
            this.anchoredPosition = Data.anchoredPosition;
            this.eulerAngles = Data.eulerAngles;
            this.sizeDelta = Data.sizeDelta;
        }
    }
}
