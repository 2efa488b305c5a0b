<?xml version="1.0"?>
<!-- Used by SystemFunction.ConvertDStoRS: turns the rows of table $tablename, written by DataSet.WriteXml
     with their columns as attributes, into ADO's <rs:data><z:row .../></rs:data>. Each z:row holds a
     blank so that it has an end tag, which HackADOXML copies. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:rs="urn:schemas-microsoft-com:rowset" xmlns:z="#RowsetSchema">
  <xsl:output method="xml"/>
  <xsl:param name="tablename"/>
  <xsl:template match="/*">
    <rs:data>
      <xsl:for-each select="*[local-name() = $tablename]">
        <z:row><xsl:copy-of select="@*"/><xsl:text> </xsl:text></z:row>
      </xsl:for-each>
    </rs:data>
  </xsl:template>
</xsl:stylesheet>
