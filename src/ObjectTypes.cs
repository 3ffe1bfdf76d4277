/*
 * Empty marker components; code finds particular child objects by passing one of these types to
 * GetComponentInChildren.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericTagA : MonoBehaviour { }
public class GenericTagB : MonoBehaviour { }
public class GenericTagC : MonoBehaviour { }
public class GenericTagD : MonoBehaviour { }
public class GenericTagE : MonoBehaviour { }
public class GenericTagF : MonoBehaviour { }
public class GenericTagG : MonoBehaviour { }

public class PlaneTag : MonoBehaviour { }
