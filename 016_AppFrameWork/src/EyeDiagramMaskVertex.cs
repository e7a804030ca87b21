/*
 * Holds one mask point as a mutable pair of double coordinates set by the constructor.
 */
namespace AppFrameWork
{
    public class EyeDiagramMaskVertex
    {
        public double XCoordinate;
        public double YCoordinate;
        public EyeDiagramMaskVertex(double xCoordinate, double yCoordiante)
        {
            XCoordinate = xCoordinate;
            YCoordinate = yCoordiante;
        }
    }
}
