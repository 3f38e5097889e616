/*
 * Holds one string and two byte arrays behind plain get/set properties, with no checks of its own;
 * the [Serializable] mark lets instances go through .NET serialization.
 */
using System;

namespace ExamBook
{
  [Serializable]
  class DataStore
  {
    private string idAnchor;
    private byte[] receivedUser;
    private byte[] computingIndividual;

    public string IdAnchor
    {
      get { return idAnchor; }
      set { idAnchor = value; }
    }
    public byte[] ReceivedUser
    {
      get { return receivedUser; }
      set { receivedUser = value; }
    }
    public byte[] ComputingIndividual
    {
      get { return computingIndividual; }
      set { computingIndividual = value; }
    }

  }//class
}//namespace
