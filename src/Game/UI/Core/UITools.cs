/*
 * Static helpers for Unity UI objects: getting or adding components, searching a hierarchy by
 * name, reparenting with an optional transform reset and layer copy, and ordering the Canvas
 * components below an object by sortingOrder. The ordering helpers share GetSortedPanel, which
 * fills a list borrowed from ListPool that each caller returns afterwards. AddBgColliderToTarget
 * builds on these to place a full-size background Image under a window's lowest-ordered Canvas.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Game.UI.Core
{
    public static class UITools
    {
        #region Get and Add Component
        public static T GetOrAddComponent<T>(GameObject go) where T : Component
        {
            // A null GameObject returns null without adding anything; an existing component of
            // type T is reused, so repeated calls never stack duplicates.
            if (go != null)
            {
                var component = go.GetComponent<T>();
                if (component == null)
                {
                    component = go.AddComponent<T>();
                }
                return component;
            }
            return null;
        }

        public static Component GetOrAddComponent(this GameObject go, Type type)
        {
            if (go != null)
            {
                var component = go.GetComponent(type);
                if (component == null)
                {
                    component = go.AddComponent(type);
                }
                return component;
            }
            return null;
        }
        #endregion

        #region Bfs Ctrl Parent and Child
        public static Transform FindUIRoot(GameObject target)
        {
            if (target != null)
            {
                var canvas = target.GetComponentInParent<Canvas>();
                if (canvas != null)
                {
                    // A nested Canvas hands back its rootCanvas, so any element resolves to the
                    // top Canvas of its hierarchy; the result is null when no Canvas exists on or
                    // above the target.
                    return canvas.isRootCanvas ? canvas.transform : canvas.rootCanvas.transform;
                }
            }
            return null;
        }

        public static Transform FindDeepChild(GameObject target, string childName)
        {
            Transform child = null;
            if (target != null && !string.IsNullOrEmpty(childName))
            {
                // Transform.Find checks direct children, or a slash-separated path, first. Only
                // when that fails does the search recurse into each child in sibling order and
                // return the first hit. So a direct child named "Icon" wins over a grandchild with
                // the same name, and a match in the first child's subtree wins over one in later
                // siblings.
                child = target.transform.Find(childName);
                if (child == null)
                {
                    foreach (Transform item in target.transform)
                    {
                        child = FindDeepChild(item.gameObject, childName);
                        if (child != null)
                        {
                            return child;
                        }
                    }
                }
            }
            return child;
        }

        public static T FindDeepChild<T>(GameObject target, string childName) where T : Component
        {
            var child = FindDeepChild(target, childName);
            if (child != null)
            {
                return child.GetComponent<T>();
            }
            return null;
        }

        public static void AddChildToTarget(this Transform target, Transform child, bool resetPosition = false, bool setLayerFromParent = false)
        {
            if (target != null && child != null)
            {
                // worldPositionStays false keeps the child's local position, rotation and scale,
                // which then apply relative to the new parent unless resetPosition overwrites
                // them.
                child.SetParent(target, false);
                if (resetPosition)
                {
                    child.localScale = Vector3.one;
                    child.localPosition = Vector3.zero;
                    child.localRotation = Quaternion.identity;
                }
                if (setLayerFromParent)
                {
                    // Copies the parent's layer onto the child and all its descendants.
                    SetLayer(child, target.gameObject.layer);
                }
            }
        }

        #endregion

        #region Set and Get Layer
        public static void SetLayer(Transform target, string layerName)
        {
            if (!string.IsNullOrEmpty(layerName))
            {
                SetLayer(target, LayerMask.NameToLayer(layerName));
            }
        }

        public static void SetLayer(Transform target, int layer)
        {
            if (target != null)
            {
                // The assignment is skipped when the layer is unchanged, but the recursion still
                // visits every descendant.
                if (target.gameObject.layer != layer)
                {
                    target.gameObject.layer = layer;
                }

                for (int i = 0; i < target.childCount; i++)
                {
                    var child = target.GetChild(i);
                    SetLayer(child, layer);
                }
            }
        }
        #endregion     

        #region Control Canvas Sorting Order
        /// <summary>
        /// 获取目标物体下子Canvas排序最大或最小的物体
        /// </summary>
        public static GameObject GetPanelDepthMaxMin(GameObject target, bool isMax, bool includeInactive = true)
        {
            var panelList = ListPool<Canvas>.Pop();
            GetSortedPanel(target, includeInactive, ref panelList);
            GameObject retPanelObj = null;
            if (panelList.Count > 0)
            {
                if (isMax)
                {
                    // GetSortedPanel sorts ascending, so the last entry has the highest
                    // sortingOrder and the first the lowest; List.Sort gives no fixed order among
                    // equal values.
                    retPanelObj = panelList[panelList.Count - 1].gameObject;//max
                }
                else
                {
                    retPanelObj = panelList[0].gameObject;//min
                }
            }
            // The borrowed list goes back to ListPool here, so the result GameObject is read out
            // before this line.
            ListPool<Canvas>.Push(panelList);

            return retPanelObj;
        }

        /// <summary>
        /// Warning Method: target must be a panel
        /// </summary>
        private static void GetSortedPanel(GameObject target, bool includeInactive, ref List<Canvas> panelList)
        {
            if (target != null)
            {
                // GetComponentsInChildren includes the target itself, so a Canvas on the target is
                // part of the list.
                target.GetComponentsInChildren<Canvas>(includeInactive, panelList);
                if (panelList.Count > 0)
                {
                    panelList.Sort((Canvas x, Canvas y) => { return x.sortingOrder - y.sortingOrder; });
                }
            }
        }

        /// <summary>
        /// 设置目标物体下的panel的起始深度
        /// </summary>
        public static void SetTargetMinPanelDepth(GameObject target, int minDepth)
        {
            var panelList = ListPool<Canvas>.Pop();
            GetSortedPanel(target, true, ref panelList);
            if (panelList.Count > 0)
            {
                for (int i = 0; i < panelList.Count; ++i)
                {
                    // Orders are rewritten as consecutive values from minDepth, keeping their
                    // relative order: Canvases at 5, 2 and 9 with minDepth 10 become 2→10, 5→11
                    // and 9→12. Inactive Canvases are included.
                    panelList[i].sortingOrder = minDepth + i;
                }
            }
            ListPool<Canvas>.Push(panelList);
        }

        /// <summary>
        /// 获取目标物体下的最大panel深度
        /// </summary>
        public static int GetTargetMaxPanelDepth(GameObject obj, bool includeInactive)
        {
            var panelList = ListPool<Canvas>.Pop();
            GetSortedPanel(obj, includeInactive, ref panelList);
            // Stays -1 when no Canvas is found, or when obj is null.
            int panelDepth = -1;
            if (panelList.Count > 0)
            {
                panelDepth = panelList[panelList.Count - 1].sortingOrder;
            }
            ListPool<Canvas>.Push(panelList);
            return panelDepth;
        }
        #endregion

        #region Control Object Transform
        public static void FillInCanvas(RectTransform t)
        {
            if(t != null)
            {
                // Each edge call sets a zero size and zero offset on its axis; once the anchors
                // span 0 to 1, the rect covers its parent exactly with no margins.
                t.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0f, 0f);
                t.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0f, 0f);
                t.anchorMin = Vector2.zero;
                t.anchorMax = Vector2.one;
            }
        }
        #endregion

        #region Add BackGround Collider
        public static GameObject AddBgColliderToTarget(GameObject target, bool isTransparent, out bool isNew, float alpha)
        {
            isNew = false;
            if (target == null)
            {
                return null;
            }
            // An existing "_WindowBg" anywhere below the target is returned as it is, with isNew
            // false and its color unchanged, so repeated calls never create a second background.
            var bg = FindDeepChild(target, "_WindowBg");
            if (bg != null)
            {
                return bg.gameObject;
            }
            // The background goes under the lowest-ordered Canvas, inactive ones included, so it
            // renders beneath the window's other panels; with no Canvas it goes directly under the
            // target.
            var go = GetPanelDepthMaxMin(target, false, true);
            if (go == null)
            {
                go = target;
            }
            var obj = new GameObject("_WindowBg");
            AddChildToTarget(go.transform, obj.transform, true, true);
            // The first sibling draws first, so the background sits behind the other children of
            // that Canvas.
            obj.transform.SetAsFirstSibling();//let bg behind other ui
            var image = obj.AddComponent<UnityEngine.UI.Image>();
            // isTransparent overrides alpha: a transparent background is black with alpha 0,
            // otherwise black with the given alpha.
            image.color = isTransparent ? new Color(0, 0, 0,0) : new Color(0,0,0,alpha);
            UITools.FillInCanvas(image.rectTransform);
            isNew = true;
            return obj;
        }
        #endregion
    }
}
