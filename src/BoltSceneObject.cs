/// <summary>
/// Props placed in a scene that BoltProxy replaces with their networked prefab.
/// </summary>
public enum BoltSceneObject
{
    Wood_Chair,
    Wood_Table,
    Couch,
    Blue_Chair,
    Flowerpot,
    Computer_Chair,
    Padded_Chair,
    Round_Table,
    Television,
    Blue_Cushion,
    Pink_Cushion,
    Speaker,
    Coffee_Table,
    Bar_Stool,
    Pizza_Box,
    Pizza_Box_Pizza,
    NES_Game_1,
    NES_Controller,
    Clock,
    Door
}
