// Stand-in for Firebase's FirebaseApp: its dependencies are always present.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public sealed class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            Console.WriteLine("[Firebase] dependencies available");
            return DependencyStatus.Available;
        }

        public static Task<DependencyStatus> FixDependenciesAsync()
        {
            return Task.FromResult(CheckDependencies());
        }
    }
}
