// A label drawn with a vertical colour gradient (the gradient is drawing only).
public class UIGradientLabel : UILabel
{
}
