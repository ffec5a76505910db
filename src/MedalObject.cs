/// <summary>
/// Holds one medal's cargo and time values under an integer type ID that LevelObject matches
/// against MedalIDs (Bronze 0 to Smuggler 4). The type ID is read-only, and Clone copies all three
/// fields into a new instance.
/// </summary>
public class MedalObject {
	public enum MedalIDs{
		Bronze, Silver, Gold, Visa, Smuggler
	}
	
	private int typeID;
	private int cargo;
	private int time;
	
	public MedalObject(int typeID, int cargo, int time){
		this.typeID = typeID;
		this.cargo = cargo;
		this.time = time;
	}
	
	public int TypeID{
		get{ return typeID; }
	}
	
	public int Cargo{
		set{ cargo = value; }
		get{ return cargo; }
	}
	
	public int Time{
		set{ time = value; }
		get{ return time; }
	}
	
	public override string ToString(){
		return "typeID:" + typeID+", cargo:" + cargo +", time:"+time;
	}
	
	public MedalObject Clone(){
		return new MedalObject(typeID, cargo, time);
	}
}
