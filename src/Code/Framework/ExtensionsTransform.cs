/*
 * Transform helpers that change one part of a position, rotation or scale while keeping the rest,
 * and that walk a hierarchy to find a child, set layers or sorting layers, or fetch components
 * including inactive ones. Each single-part setter reads the current vector, changes one part and
 * writes the whole vector back, because a Transform's position, rotation and scale are returned as
 * struct copies that cannot be changed in place.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ExtensionsTransform
{
    #region Position
    public static void SetAbsolutePos2D(this Transform me, Vector2 pos)
    {
        // The current z is kept, so only the 2D placement changes.
        me.position = new Vector3(pos.x, pos.y, me.position.z);
    }

    public static void SetAbsolutePosY(this Transform me, float y)
    {
        Vector3 pos = me.position;
        pos.y = y;
        me.position = pos;
    }

    public static void SetLocalPos2D(this Transform me, Vector2 pos)
    {
        me.localPosition = new Vector3(pos.x, pos.y, me.localPosition.z);
    }

    public static void SetLocalPosX(this Transform me, float x)
    {
        Vector3 pos = me.localPosition;
        pos.x = x;
        me.localPosition = pos;
    }

    public static void SetLocalPosY(this Transform me, float y)
    {
        Vector3 pos = me.localPosition;
        pos.y = y;
        me.localPosition = pos;
    }
    #endregion

    #region Rotation
    public static void SetAbsoluteRotZ(this Transform me, float degrees)
    {
        // x and y are read back as Euler angles and rebuilt with the new z, so any tilt about the
        // other axes is kept.
        Vector3 euler = me.rotation.eulerAngles;
        me.rotation = Quaternion.Euler(euler.x, euler.y, degrees);
    }

    public static void SetLocalRotZ(this Transform me, float degrees)
    {
        Vector3 euler = me.localRotation.eulerAngles;
        me.localRotation = Quaternion.Euler(euler.x, euler.y, degrees);
    }
    #endregion

    #region Scale
    public static void SetLocalScale(this Transform me, float scale)
    {
        me.localScale = new Vector3(scale, scale, scale);
    }

    public static void SetLocalScale2D(this Transform me, Vector2 scale)
    {
        me.localScale = new Vector3(scale.x, scale.y, me.localScale.z);
    }

    public static void SetLocalScaleX(this Transform me, float x)
    {
        Vector3 scale = me.localScale;
        scale.x = x;
        me.localScale = scale;
    }

    public static void SetLocalScaleY(this Transform me, float y)
    {
        Vector3 scale = me.localScale;
        scale.y = y;
        me.localScale = scale;
    }
    #endregion

    #region Hierarchy
    // depth first: a child and its subtree before the next child
    public static Transform FindChildRecursive(this Transform me, string name)
    {
        for (int i = 0; i < me.childCount; i++)
        {
            Transform child = me.GetChild(i);
            // me itself is never tested; a child's whole subtree is searched before its next
            // sibling, so with children A (holding a grandchild X) and X, A's grandchild X is
            // returned.
            if (child.name == name)
            {
                return child;
            }
            Transform found = child.FindChildRecursive(name);
            if (found != null)
            {
                return found;
            }
        }
        // null when no descendant has the name.
        return null;
    }

    public static void SetLayerOnAllChildren(this Transform me, int layer)
    {
        // The root's own layer is set too, before its children.
        me.gameObject.layer = layer;
        for (int i = 0; i < me.childCount; i++)
        {
            me.GetChild(i).SetLayerOnAllChildren(layer);
        }
    }

    public static void SetMaterialOnAllSpriteRenderers(this Transform me, Material material)
    {
        // true includes inactive renderers, so ones switched off now already have the material
        // when switched on.
        SpriteRenderer[] renderers = me.GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material = material;
        }
    }

    public static void SetSortingLayerOnAllRenderers(this Transform me, string layer)
    {
        Renderer[] renderers = me.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerName = layer;
        }
    }

    // the Prefab getters also look at inactive objects, as a prefab's parts may be
    public static T GetComponentInChildrenPrefab<T>(this Transform me)
    {
        return me.GetComponentInChildren<T>(true);
    }

    public static void GetComponentsInChildrenPrefab<T>(this Transform me, List<T> result)
    {
        me.GetComponentsInChildren(true, result);
    }

    public static void GetComponentsPrefab<T>(this Transform me, List<T> result)
    {
        // The list is cleared first, so a caller can reuse one list across calls without old
        // entries.
        result.Clear();
        result.AddRange(me.GetComponents<T>());
    }
    #endregion
}
