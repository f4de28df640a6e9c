// Stand-in for Curvy 1.x's CurvyConnection: the link a control point (its owner) holds to a control point of another (or the same) spline.
public class CurvyConnection
{
    /// <summary>What the owner passes on to the other point when its spline refreshes.</summary>
    public enum SyncMode
    {
        NoSync,
        SyncPos,
        SyncRot,
        SyncPosAndRot
    }

    /// <summary>How the curve goes on past the owner into the other spline: towards the other point's previous (Minus) or next (Plus) point, or not at all (Sharp).</summary>
    public enum HeadingMode
    {
        Minus = -1,
        Sharp = 0,
        Plus = 1
    }

    readonly CurvySplineSegment m_Owner;

    internal CurvyConnection(CurvySplineSegment owner)
    {
        m_Owner = owner;
    }

    public CurvySplineSegment Owner
    {
        get { return m_Owner; }
    }

    public CurvySplineSegment Other
    {
        get { return m_Owner.m_ConnectedTo; }
    }

    public HeadingMode Heading
    {
        get { return m_Owner.m_ConnectionHeading; }
        set
        {
            m_Owner.m_ConnectionHeading = value;
            RefreshSplines();
        }
    }

    public SyncMode Sync
    {
        get { return m_Owner.m_ConnectionSync; }
        set
        {
            m_Owner.m_ConnectionSync = value;
            RefreshSplines();
        }
    }

    /// <summary>The point at the other end from segment (null when segment is at neither end).</summary>
    public CurvySplineSegment GetCounterpart(CurvySplineSegment segment)
    {
        if (segment == m_Owner)
        {
            return Other;
        }
        return segment == Other ? m_Owner : null;
    }

    public void Disconnect()
    {
        m_Owner.DropConnection();
    }

    void RefreshSplines()
    {
        if (m_Owner.Spline != null)
        {
            m_Owner.Spline.Refresh();
        }
        if (Other != null && Other.Spline != null)
        {
            Other.Spline.Refresh();
        }
    }
}
