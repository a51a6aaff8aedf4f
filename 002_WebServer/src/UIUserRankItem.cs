/*
 * Fills one ranking row's three labels with rank, name and trophy count; Start and Update are
 * empty.
 */
using UnityEngine;

public class UIUserRankItem : MonoBehaviour {

    public UILabel m_rank;
    public UILabel m_name;
    public UILabel m_trophy;

    public void BuildData(int rank, string name, int trophy)
    {
        m_rank.text = string.Format("{0}", rank);
        m_name.text = string.Format("{0}", name);
        m_trophy.text = string.Format("{0}", trophy);
    }
    
	void Start () {
	}
	
	void Update () 
    {
	}
}
