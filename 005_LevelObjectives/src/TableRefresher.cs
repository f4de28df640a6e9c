using UnityEngine;


[RequireComponent(typeof(UITable))]
public class TableRefresher : MonoBehaviour {

    UITable m_Table;


    // Update is called once per frame
    void Update () {
        if (m_Table == null)
        {
            m_Table = GetComponent<UITable>();
        }

        // Requests a reposition every frame, so the table keeps re-laying out whenever it is
        // enabled.
        m_Table.repositionNow = true;
	}
}
