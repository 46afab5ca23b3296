/// <summary>
/// A component or node that holds Futile nodes; child objects attach their own nodes to Container.
/// </summary>
public interface ISpriteContainer
{
    FSprite Sprite { get; }

    FContainer Container { get; }

    FContainer Parent { get; set; }
}
