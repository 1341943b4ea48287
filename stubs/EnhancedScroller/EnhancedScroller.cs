// Stand-in for EnhancedScroller: asks its delegate for the cell count, sizes and views, and keeps every cell (a new copy of the prefab) active under its container, stacked top to bottom.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// The scroller lays cells out vertically only, end to end with no spacing or padding, and
    /// moves them by setting the container's anchored y. The EnhancedScroller asset works through a
    /// ScrollRect and also offers horizontal layout, spacing, padding and looping.
    /// </summary>
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        public int cellIndex;
        public int dataIndex;
        public bool active;
        public virtual void RefreshCellView() { }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        IEnhancedScrollerDelegate _delegate;
        bool _reloadData;
        float _scrollPosition, _scrollSize;
        RectTransform _container;
        readonly List<EnhancedScrollerCellView> _activeCellViews = new List<EnhancedScrollerCellView>();

        // Setting the delegate makes the next Update reload, as the real scroller does.
        public IEnhancedScrollerDelegate Delegate { get { return _delegate; } set { _delegate = value; _reloadData = true; } }

        /// <summary>
        /// The container is made on first access as a plain child, instead of in Awake as the
        /// ScrollRect content the way the real scroller does it.
        /// </summary>
        public RectTransform Container
        {
            get
            {
                if (_container == null)
                {
                    var go = new GameObject("Container", typeof(RectTransform));
                    go.transform.SetParent(transform, false);
                    _container = (RectTransform)go.transform;
                }
                return _container;
            }
        }

        public float ScrollPosition
        {
            get { return _scrollPosition; }
            set
            {
                _scrollPosition = Mathf.Clamp(value, 0f, _scrollSize);
                var p = Container.anchoredPosition;
                p.y = _scrollPosition;
                Container.anchoredPosition = p;
            }
        }

        void Update() { if (_reloadData) ReloadData(); }

        public void ReloadData(float scrollPositionFactor = 0f)
        {
            _reloadData = false;
            foreach (var cell in _activeCellViews) Recycle(cell);
            _activeCellViews.Clear();
            if (_delegate == null) return;
            int count = _delegate.GetNumberOfCells(this);
            float offset = 0f;
            for (int i = 0; i < count; i++)
            {
                float size = _delegate.GetCellViewSize(this, i);
                var cell = _delegate.GetCellView(this, i, i);
                if (cell == null) { offset += size; continue; }
                cell.cellIndex = i;
                cell.dataIndex = i;
                cell.active = true;
                var t = cell.transform;
                t.SetParent(Container, false);
                t.SetSiblingIndex(i);
                t.localScale = Vector3.one;
                var rt = t as RectTransform;
                if (rt != null) { rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -offset); rt.sizeDelta = new Vector2(rt.sizeDelta.x, size); }
                cell.gameObject.SetActive(true);
                _activeCellViews.Add(cell);
                offset += size;
            }
            var view = transform as RectTransform;
            _scrollSize = Mathf.Max(0f, offset - (view != null ? view.sizeDelta.y : 0f));
            ScrollPosition = scrollPositionFactor * _scrollSize;
        }

        // Old cells are not reused: they are hidden at once and destroyed at the end of the frame.
        void Recycle(EnhancedScrollerCellView cell)
        {
            if (cell == null) return;
            cell.active = false;
            cell.gameObject.SetActive(false);
            Destroy(cell.gameObject);
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            var cell = Instantiate(cellPrefab);
            cell.name = cellPrefab.name;
            cell.cellIdentifier = cellPrefab.cellIdentifier;
            cell.transform.SetParent(Container, false);
            cell.transform.localPosition = Vector3.zero;
            cell.transform.localRotation = Quaternion.identity;
            return cell;
        }

        public void RefreshActiveCellViews()
        {
            foreach (var cell in _activeCellViews.ToArray()) if (cell != null) cell.RefreshCellView();
        }
    }
}
