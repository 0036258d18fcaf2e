/*
 * Two enumerations naming horizontal and vertical placement choices, seven values each.
 */
namespace IxbeLio
{
    public enum HorizontalLocation { LeftSame, RightSame, LeftOf, RightOf, CenterOf, LeftIn, RightIn };
    public enum VerticalLocation { TopSame, BottomSame, TopOf, BottomOf, CenterOf, TopIn, BottomIn };
}
