/*
 * Two PropertyAttributes for serialized fields: AssetPathAttribute keeps the Type given to its
 * constructor, and SceneAssetPathAttribute carries no data.
 */
using System;
using UnityEngine;

namespace FenbeTra
{
    public class AssetPathAttribute : PropertyAttribute
    {
        public AssetPathAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }

    public class SceneAssetPathAttribute : PropertyAttribute
    {
        public SceneAssetPathAttribute() { }
    }
}
