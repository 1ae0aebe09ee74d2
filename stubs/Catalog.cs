// Stand-in for ADOX (Microsoft ADO Extensions, a Windows COM library that neither this machine
// nor NuGet has). The program only creates a Catalog; the database itself is copied from the
// template sample_ch.mdb.
namespace ADOX
{
    public class Catalog
    {
    }
}
