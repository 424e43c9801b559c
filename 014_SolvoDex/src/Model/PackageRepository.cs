/*
 * Keeps an in-memory list of packages and raises PackageAdded after each one is appended, handing
 * the new package to subscribers.
 */
using System;
using System.Collections.Generic;

namespace SolvoDex.Model
{
    public class PackageAddedEventArgs : EventArgs
    {
        public PackageAddedEventArgs(Package newPackage)
        {
            NewPackage = newPackage;
        }

        public Package NewPackage { get; private set; }
    }

    public class PackageRepository
    {
        public event EventHandler<PackageAddedEventArgs> PackageAdded;

        private List<Package> m_packages = new List<Package>();

        public PackageRepository()
        { }

        public void AddNewPackage(Package package)
        {
            m_packages.Add(package);

            // An event with no subscribers is null, so invoking it unchecked would throw.
            if (null != PackageAdded)
                PackageAdded(this, new PackageAddedEventArgs(package));
        }

        public List<Package> Packages
        {
            get
            {
                // Hands out the list itself, so adding through it raises no event.
                return m_packages;
            }
        }
    }
}
