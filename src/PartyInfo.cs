/*
 * Plain holders for a party number and up to four members, built either from a JSON node or from
 * given values.
 */
using SimpleJSON;

public class PartyInfo {
	public int no = 0;
	public MemberInfo[] member = new MemberInfo[4];

	public PartyInfo (JSONNode data) {
		// A null node leaves no at 0 and all four member slots null.
		if (data == null) {
			return;
		}

		no = data["no"].AsInt;
		// Fills slots in order from the JSON array; fewer than four entries leave the trailing
		// slots null.
		for (int i = 0; i < data["member"].Count; ++i) {
			member[i] = new MemberInfo(data["member"][i]["uuid"].AsInt, data["member"][i]["isLeader"].AsInt);
		}
	}

	public PartyInfo (int n, MemberInfo[] info) {
		no = n;
		member = info;
	}
}

public class MemberInfo {
	public int uuid = 0;
	public int isLeader = 0;

	public MemberInfo (int id, int _isLeader) {
		uuid = id;
		isLeader = _isLeader;
	}
}
