/// <summary>
/// Abstract equipable item that adds an object name string for its subclasses.
/// </summary>
public abstract class Store3DItem : EquipableItem
{
    public string objectName;
}
