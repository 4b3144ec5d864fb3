// Stands in for the Garmelia API: runs the stand-in server, e.g.
//   dotnet run --project stubs/GarmeliaServer -- --urls http://127.0.0.1:5080
namespace GarmeliaServer;

public static class Program
{
    public static void Main(string[] args) => GarmeliaServerApp.Create(args).Run();
}
