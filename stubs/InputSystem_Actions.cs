// Stand-in for the class that Unity's Input System generates from the project's actions asset:
// its actions are enabled or not.
public class InputSystem_Actions
{
    public bool enabled { get; private set; }

    public void Enable() => enabled = true;

    public void Disable() => enabled = false;
}
