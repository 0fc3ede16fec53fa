/*
 * Response carrying the number of unclaimed presents for the badge.
 */
using JALNEDOR;

public class PresentCountJo : CommonJoExtentions
{
    public int count;
}
