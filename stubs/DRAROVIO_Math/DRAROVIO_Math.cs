// Stand-in for the DRAROVIO_Math64 library: the FFT hands on to the project's own FFT class; the
// tessellator builds OpenGL display lists in the library's own GL context, which is a renderer,
// so it compiles none and hands back list 0.
public class DRAROVIO_Math
{
    private DRAROVIO.FFT fft;

    public void init_FFT(int log2n)
    {
        fft = new DRAROVIO.FFT();
        fft.init(log2n);
    }

    public void doTransform(ref double[] real, ref double[] imag, bool inverse)
    {
        fft.doTransform(ref real, ref imag, inverse);
    }

    public void init_Tessellate()
    {
    }

    public uint doTessellate(int nPolygons, byte[] colour, int[] nVertices, double[] vertices, double[] edge_nodes)
    {
        return 0;
    }
}
