/// <summary>
/// Main game story rows, one sheet per event group parallel to Entity_EventList; the columns are
/// those of Entity_OpSet.
/// </summary>
public class Entity_EventSet : Entity_OpSet
{
}
