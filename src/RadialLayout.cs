/*
 * Layout group that places child RectTransforms on an arc around this transform's centre. The
 * radius is _distance, neighbours are _spacing degrees apart, and the arc is centred on
 * _startAngle. Positions are recomputed on enable and whenever layout input is calculated. The two
 * SetLayout methods are empty because CalculateRadial already sets the positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadialLayout : LayoutGroup
{
    public float _distance;
    [Range(0f,360f)]
    public float _startAngle;
    [Range(0f, 180f)]
    public float _spacing = 20.0f;

    protected override void OnEnable() {
        base.OnEnable();
        CalculateRadial();
    }

    public override void SetLayoutHorizontal()
    {
    }
    public override void SetLayoutVertical()
    {
    }

    public override void CalculateLayoutInputVertical()
    {
        CalculateRadial();
    }

    public override void CalculateLayoutInputHorizontal()
    {
        CalculateRadial();
    }

    private void CalculateRadial()
    {
        // Releases the properties driven in the previous pass before marking the current children,
        // so children removed since then are no longer driven.
        m_Tracker.Clear();

        if (transform.childCount == 0)
            return;

        // Starts half the total spread above _startAngle and steps down by _spacing, with 0
        // degrees pointing right. Three children at start 90 and spacing 20 sit at 110, 90 and 70
        // degrees.
        float angle = _startAngle + (transform.childCount - 1) / 2.0f * _spacing;

        for (int index = 0; index < transform.childCount; index++)
        {
            RectTransform child = transform.GetChild(index) as RectTransform;
            if (child != null)
            {
                m_Tracker.Add (this, child,
                    DrivenTransformProperties.AnchoredPosition |
                    DrivenTransformProperties.AnchorMin |
                    DrivenTransformProperties.AnchorMax |
                    DrivenTransformProperties.Pivot);

                Vector3 vPos = new Vector3 (Mathf.Cos (angle * Mathf.Deg2Rad),
                    Mathf.Sin (angle * Mathf.Deg2Rad),
                    0);
                child.localPosition = vPos * _distance;

                child.pivot = child.anchorMax = child.anchorMin = new Vector2(0.5f, 0.5f);

                // The angle only advances for RectTransform children, so other children take no
                // slot.
                angle -= _spacing;
            }
        }
    }
}
