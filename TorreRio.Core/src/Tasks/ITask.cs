using System.Threading.Tasks;

namespace TorreRio.Core.Tasks
{
    public interface ITask
    {
        Task<bool> Run();
    }
}
