/*
 * A UnityEvent type whose listeners receive an Accordion3DObject.
 */
using UnityEngine;

namespace Shop {

    public class AccordionCallback : UnityEngine.Events.UnityEvent< Accordion3DObject> {

    }
}
