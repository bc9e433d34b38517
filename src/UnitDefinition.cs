/// <summary>
/// Two records built from dictionaries of raw string values keyed by column name. Each constructor
/// looks up every key, casts each value with as string and parses the numeric fields. A missing key
/// throws KeyNotFoundException, and a non-string or malformed number makes its parse throw.
/// UnitDefinition orders and compares units by id alone.
/// </summary>
public struct TerrainModifierDefinition
{
    public System.UInt16 id;
    public string type;
    public float mov;
    public float damsoft;
    public float damhard;
    public float rof;
    public float cover;
    
    /// <summary>
    /// Every listed key must be present. Text fields accept a null result, while numeric fields
    /// throw when the value is not a string.
    /// </summary>
    public TerrainModifierDefinition(System.Collections.Generic.Dictionary<string, object> rawTerrainModifierDefinitionValues)
    {
        // UInt16.Parse accepts 0 to 65535; "70000" throws OverflowException, and so does a
        // negative id.
        this.id                         = System.UInt16.Parse(rawTerrainModifierDefinitionValues["id"] as string);
        this.type                       =                     rawTerrainModifierDefinitionValues["type"] as string;
        // float.Parse uses the current culture, so whether "0.5" parses as one half depends on
        // that culture's decimal separator.
        this.mov                        =  float.Parse(rawTerrainModifierDefinitionValues["mov"] as string);
        this.damsoft                    =  float.Parse(rawTerrainModifierDefinitionValues["damsoft"] as string);
        this.damhard                    =  float.Parse(rawTerrainModifierDefinitionValues["damhard"] as string);
        this.rof                        =  float.Parse(rawTerrainModifierDefinitionValues["rof"] as string);
        this.cover                      =  float.Parse(rawTerrainModifierDefinitionValues["cover"] as string);
    }
}

/// <summary>
/// Sorting and equality look only at id, so two definitions with the same id but different stats
/// count as equal.
/// </summary>
public struct UnitDefinition : System.IComparable<UnitDefinition>, System.IEquatable<UnitDefinition>
{
    public System.UInt16 id;
    public string nation;
    public System.UInt32 level;
    public string type;
    public System.UInt32 price;
    public string shortname;
    public TargetType targettype;
    public string prefab;
    public string name;
    public string typename;
    public System.UInt32 battlepoints;
    public float rofrateoffirepersecond;
    public System.Int16 damagevssofttarget;
    public System.Int16 damagevshardtarget;
    public float movement;
    public System.Int16 health;
    public float cooldown;
    public float rangesoftmin;
    public float rangesoftmax;
    public float rangehardmin;
    public float rangehardmax;
    public string weapontypesoft;
    public string weapontypehard;
    public string description;
    public bool free;
    
    /// <summary>
    /// Reads values the same way as the terrain constructor. UInt32 fields reject negative numbers,
    /// and Int16 fields accept only -32768 to 32767.
    /// </summary>
    public UnitDefinition(System.Collections.Generic.Dictionary<string, object> rawUnitDefinitionValues)
    {
        this.id                         = System.UInt16.Parse(          rawUnitDefinitionValues["id"] as string);
        this.nation                     =                               rawUnitDefinitionValues["nation"] as string;
        this.level                      = System.UInt32.Parse(          rawUnitDefinitionValues["level"] as string);
        this.shortname                  =                               rawUnitDefinitionValues["shortname"] as string;
        this.type                       =                               rawUnitDefinitionValues["type"] as string;
        this.price                      = System.UInt32.Parse(          rawUnitDefinitionValues["price"] as string);
        // The switch is case-sensitive: only "soft" and "hard" match. Anything else, including
        // "Hard" or a null value, falls back to Soft.
        switch (rawUnitDefinitionValues["targettype"] as string)
        {
        case "soft":
            this.targettype                 = TargetType.Soft;
            break;
        case "hard":
            this.targettype                 = TargetType.Hard;
            break;
        default:
            this.targettype                 = TargetType.Soft;
            break;
        }
        this.prefab                     =                               rawUnitDefinitionValues["prefab"] as string;
        this.name                       =                               rawUnitDefinitionValues["name"] as string;
        this.typename                   =                               rawUnitDefinitionValues["typename"] as string;
        this.battlepoints               = System.UInt32.Parse(          rawUnitDefinitionValues["battlepoints"] as string);
        this.rofrateoffirepersecond     =  float.Parse(                  rawUnitDefinitionValues["rofrateoffirepersecond"] as string);
        this.damagevssofttarget         =  System.Int16.Parse(          rawUnitDefinitionValues["damagevssofttarget"] as string);
        this.damagevshardtarget         =  System.Int16.Parse(          rawUnitDefinitionValues["damagevshardtarget"] as string);
        this.movement                   =  float.Parse(                  rawUnitDefinitionValues["movement"] as string);
        this.health                     =  System.Int16.Parse(          rawUnitDefinitionValues["health"] as string);
        this.cooldown                   =  float.Parse(                  rawUnitDefinitionValues["cooldown"] as string);
        this.rangesoftmin               =  float.Parse(                  rawUnitDefinitionValues["rangesoftmin"] as string);
        this.rangesoftmax               =  float.Parse(                  rawUnitDefinitionValues["rangesoftmax"] as string);
        this.rangehardmin               =  float.Parse(                  rawUnitDefinitionValues["rangehardmin"] as string);
        this.rangehardmax               =  float.Parse(                  rawUnitDefinitionValues["rangehardmax"] as string);
        this.weapontypesoft             =                               rawUnitDefinitionValues["weapontypesoft"] as string;
        this.weapontypehard             =                               rawUnitDefinitionValues["weapontypehard"] as string;
        this.description                =                               rawUnitDefinitionValues["description"] as string;
        // free is true for any text except the empty string, so "0" and "false" both give true. A
        // null value also gives true, because null differs from string.Empty.
        this.free                       = (rawUnitDefinitionValues["free"] as string) != string.Empty;
    }

    /// <summary>
    /// Compares ids only: id 3 against id 7 returns a negative number, so id 3 sorts first.
    /// </summary>
    public int CompareTo(UnitDefinition other)
    {
        return this.id.CompareTo(other.id);
    }

    /// <summary>
    /// Agrees with CompareTo, which returns zero exactly when the ids are equal.
    /// </summary>
    public bool Equals(UnitDefinition other)
    {
        return this.id.Equals(other.id);   
    }
}
