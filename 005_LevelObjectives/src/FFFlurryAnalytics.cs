/*
 * A static facade: each member forwards its arguments unchanged to the FFFlurry method of the same
 * name, so it shares FFFlurry's one-time initialisation and drops calls made before initialise.
 */
using System.Collections.Generic;
using UnityEngine;

public class FFFlurryAnalytics  {

    /// <summary>
    /// Instances carry nothing; every member is static.
    /// </summary>
    public  FFFlurryAnalytics ()
    {

    }
    
    public  static void initialise(string api)
    {
        FFFlurry.initialise(api);
    }
    
    public  static void startSession()
    {
        FFFlurry.startSession();
    }
    
    public  static void endSession()
    {
        FFFlurry.endSession ();
    }

    public  static void logEvent(string eventName, bool shouldPrintLog = false)
    {
        FFFlurry.logEvent(eventName,shouldPrintLog);
    }
    
    public  static void logEvent(string eventName, Dictionary< string, string > parameters, bool printLogStatment = false)
    {
        FFFlurry.logEvent(eventName, parameters, printLogStatment);
    }
    
    public  static void endTimedEvent(string eventName, Dictionary< string, string > parameters = null)
    {
        FFFlurry.endTimedEvent(eventName, parameters);
    }

    public  static void setAge(int age)
    {
        FFFlurry.setAge(age);
    }
}
