/*
 * A ScriptableObject asset holding the party list, the SelectedParty index and the sort kind; an
 * empty reply leaves zero parties.
 */
using SimpleJSON;

using UnityEngine;


[CreateAssetMenu]
public class PartyDataManager : ScriptableObject {

	public PartyInfo[] PartyInfo = new PartyInfo[0];

	public int SelectedParty = 0;
	public int SortKind = 2;

	/// <summary>
	/// partyListAPIの"party"配列からパーティー情報を作り直す(並びは配列の順、SelectedPartyで選ぶ)
	/// </summary>
	public void Init(JSONNode data) {
		PartyInfo = new PartyInfo[data.Count];
		for (int i = 0; i < data.Count; ++i) {
			PartyInfo[i] = new PartyInfo(data[i]);
		}
	}
}
