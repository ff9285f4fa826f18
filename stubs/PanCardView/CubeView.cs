// Stand-in for the PanCardView package: the carousel that turns its cards like the faces of a cube.
// Here it behaves as the plain carousel.
namespace PanCardView
{
    public class CubeView : CardsView
    {
    }
}
