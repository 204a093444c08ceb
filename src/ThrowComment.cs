/// <summary>
/// The comments ThrowCommentHandler can show; its texts follow this order.
/// </summary>
public enum ThrowComment
{
    Perfect,
}
